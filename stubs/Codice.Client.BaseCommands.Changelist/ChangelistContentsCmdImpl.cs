// Stand-in for ChangelistContentsCmdImpl of the client core (Codice.Client.BaseCommands.Changelist): moves pending
// changes into a changelist of the user (or back to the default one).
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer.DataStore.ChangeList;

namespace Codice.Client.BaseCommands.Changelist
{
    public class ChangelistContentsCmdImpl
    {
        public ChangelistContentsCmdImpl(ICmdNotifier notifier)
        {
        }

        public void AddToUserDefinedChangelist(
            WorkspaceInfo wkInfo, string changelistName, List<MountPointRack> mountPointChanges)
        {
            ChangeListStorage storage = ChangeListStorage.CreateFromWorkspace(wkInfo);

            foreach (MountPointRack rack in mountPointChanges)
            {
                foreach (ChangeInfo change in rack.Changes)
                {
                    foreach (List<string> paths in storage.PathsByChangeList.Values)
                        paths.Remove(change.Path);

                    List<string> target;
                    if (storage.PathsByChangeList.TryGetValue(changelistName, out target))
                        target.Add(change.Path);
                }
            }

            storage.Save();
        }
    }
}
