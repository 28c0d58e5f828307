// Stand-in for ChangesMergesSearcher of the client core (Codice.Client.BaseCommands): the changesets whose pending
// merges a workspace change takes part in.
using System.Collections.Generic;

using Codice.CM.WorkspaceServer.DataStore.Merge;

namespace Codice.Client.BaseCommands
{
    public class ChangesMergesSearcher
    {
        public ChangesMergesSearcher(ChangedItemsMergesFinder mergesFinder)
        {
            mMergesFinder = mergesFinder;
        }

        public List<long> GetInvolvedChangesetIds(ChangeInfo change)
        {
            return mMergesFinder.GetMergedChangesetIds(change.Path);
        }

        readonly ChangedItemsMergesFinder mMergesFinder;
    }
}
