// Stand-in for ChangeListStorageRemapper of the workspace server (Codice.CM.WorkspaceServer.DataStore.ChangeList):
// keeps a moved change in the changelist its old path was in.
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.ChangeList
{
    public static class ChangeListStorageRemapper
    {
        public static void RemapStoredIds(
            WorkspaceInfo wkInfo, List<ChangeInfo> changes, ChangeListStorage storage)
        {
            foreach (ChangeInfo change in changes)
            {
                if (change.OldPath == null)
                    continue;

                foreach (List<string> paths in storage.PathsByChangeList.Values)
                {
                    int index = paths.IndexOf(change.OldPath);
                    if (index != -1)
                        paths[index] = change.Path;
                }
            }
        }
    }
}
