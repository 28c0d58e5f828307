// Stand-in for CheckCloakedChanges of the client core (Codice.Client.BaseCommands.Merge.IncomingChanges): before an
// incoming-changes merge, cloaked files must not have local changes.
using System;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands.Merge.IncomingChanges
{
    public static class CheckCloakedChanges
    {
        public static void Check(WorkspaceInfo wkInfo)
        {
            foreach (ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted))
            {
                if (FilterRules.Matches(FilterTypes.Cloaked, change.Path))
                    throw new InvalidOperationException(string.Format(
                        "The cloaked item '{0}' has local changes: undo them before the merge.", change.Path));
            }
        }
    }
}
