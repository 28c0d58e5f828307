// Stand-in for the workspace server's finder of merged items (Codice.CM.WorkspaceServer.DataStore.Merge): the source
// changesets of the merges pending in the workspace (the operations handler's pending merge links).
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.CM.WorkspaceServer.DataStore.Merge
{
    public class ChangedItemsMergesFinder
    {
        public ChangedItemsMergesFinder(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
        }

        public List<long> GetMergedChangesetIds(string path)
        {
            List<long> result = new List<long>();

            foreach (KeyValuePair<MountPoint, IList<PendingMergeLink>> links in
                new WorkspaceOperationsHandler().GetAllPendingMergeLinks(mWkInfo))
            {
                foreach (PendingMergeLink link in links.Value)
                    result.Add(link.SourceChangesetId);
            }

            return result;
        }

        readonly WorkspaceInfo mWkInfo;
    }
}
