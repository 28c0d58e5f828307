// Stand-in for MergeToFileTypeChecker of the client core (Codice.Client.BaseCommands.Merge.MergeTo): how the files of a
// merge-to are told text or binary (the stand-in merges them all as text).
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Merge.MergeTo
{
    public class MergeToFileTypeChecker
    {
        public MergeToFileTypeChecker(WorkspaceInfo wkInfo, bool bUseConfig)
        {
        }
    }
}
