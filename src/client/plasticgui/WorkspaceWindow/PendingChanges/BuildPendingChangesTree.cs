/*
 * Builds the pending changes tree either from the flat list of changes or, when changelists are
 * enabled, from changelists rebuilt against the workspace's stored changelist data. In the
 * changelist path, the stored ids are remapped onto the current changes before the lists are
 * built. The built lists then replace the whole stored set, so storage matches what the tree
 * shows.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Changelist;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer.DataStore.ChangeList;
using Codice.CM.WorkspaceServer.DataStore.Merge;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class BuildPendingChangesTree
    {
        public static PendingChangesTree FromChanges(
            WorkspaceInfo wkInfo,
            List<ChangeInfo> changes,
            PendingChangesViewCheckedStateManager checkedStateManager,
            bool useChangeLists,
            bool groupInCategories,
            bool viewAsATree)
        {
            if (useChangeLists)
            {
                ChangeListStorage changeListStorage =
                    ChangeListStorage.CreateFromWorkspace(wkInfo);

                ChangeListBuilder builder = new ChangeListBuilder(
                   MergeDataStoreFactory.BuildChangedItemsMergesFinder(wkInfo));

                ChangeListStorageRemapper.RemapStoredIds(
                    wkInfo, changes, changeListStorage);

                List<ChangeList> changeLists = builder.BuildChangeLists(
                        changes,
                        changeListStorage,
                        new ChangeListBuilder.Options() { IncludeDefaultChangeListWhenEmpty = true });

                UpdateChangeListsStorage.ReplaceAll(changeLists, changeListStorage);

                return new PendingChangesTree(
                    wkInfo.ClientPath, changeLists,
                    checkedStateManager, groupInCategories, viewAsATree);
            }

            return new PendingChangesTree(
                wkInfo.ClientPath, changes,
                checkedStateManager, groupInCategories, viewAsATree);
        }
    }
}
