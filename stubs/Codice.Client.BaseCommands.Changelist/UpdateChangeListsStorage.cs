// Stand-in for UpdateChangeListsStorage of the client core (Codice.Client.BaseCommands.Changelist): stores the
// user's changelists as built from the current changes (empty ones that are not persistent are dropped).
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.WorkspaceServer.DataStore.ChangeList;

namespace Codice.Client.BaseCommands.Changelist
{
    public static class UpdateChangeListsStorage
    {
        public static void ReplaceAll(List<ChangeList> changeLists, ChangeListStorage storage)
        {
            storage.ChangeLists.Clear();
            storage.PathsByChangeList.Clear();

            foreach (ChangeList changeList in changeLists)
            {
                if (changeList.Info.Type != ChangeListType.UserDefined)
                    continue;

                storage.ChangeLists.Add(changeList.Info);
                storage.PathsByChangeList[changeList.Info.Name] =
                    changeList.Changes.ConvertAll(change => change.Path);
            }

            storage.Save();
        }
    }
}
