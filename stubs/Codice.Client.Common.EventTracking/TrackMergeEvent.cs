// Stand-in for TrackMergeEvent of the client core's telemetry (Codice.Client.Common.EventTracking): a directory conflict
// solved in the merge view; only written to the debug log.
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.LogWrapper;

namespace Codice.Client.Common.EventTracking
{
    public static class TrackMergeEvent
    {
        public static void DirectoryConflict(RepositorySpec repSpec, DirectoryConflict conflict)
        {
            mLog.DebugFormat("Directory conflict {0} solved on {1}", conflict.GetType().Name, repSpec);
        }

        static readonly ILog mLog = LogManager.GetLogger("TrackMergeEvent");
    }
}
