/*
 * Applies changelist create, edit, delete and move requests to a workspace through the changelist
 * command objects, then refreshes the supplied view so it shows the new state. Each public method
 * makes its command calls first and calls Refresh last. CreateNew and Edit do nothing at all, not
 * even a refresh, when the creation data's Result is false. Edit goes through EditChangelist,
 * which compares old and new values and issues one edit call per changed property, and Edit
 * refreshes only when something changed.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Changelist;
using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    public static class ChangelistOperations
    {
        public static void CreateNew(
            WorkspaceInfo wkInfo,
            IRefreshableView refreshableView,
            ChangelistCreationData changelistCreationData)
        {
            // When Result is false, no changelist is added and the view is not refreshed.
            if (!changelistCreationData.Result)
                return;

            ChangelistManagementCmdImpl command = new ChangelistManagementCmdImpl(null);

            command.AddUserDefinedChangelist(
                wkInfo,
                changelistCreationData.ChangelistInfo.Name,
                changelistCreationData.ChangelistInfo.Description,
                changelistCreationData.ChangelistInfo.IsPersistent);

            refreshableView.Refresh();
        }

        public static void Edit(
            WorkspaceInfo wkInfo,
            IRefreshableView refreshableView,
            ChangeListInfo changelistToEdit,
            ChangelistCreationData changelistCreationData)
        {
            if (!changelistCreationData.Result)
                return;

            bool result = EditChangelist(wkInfo, changelistToEdit, changelistCreationData);

            if (!result)
                return;

            refreshableView.Refresh();
        }

        public static void Delete(
            WorkspaceInfo wkInfo,
            IRefreshableView refreshableView,
            List<ChangelistNode> changelistNodes)
        {
            ChangelistManagementCmdImpl command = new ChangelistManagementCmdImpl(null);

            foreach (ChangelistNode changelistNode in changelistNodes)
            {
                // Only user-defined changelists are deleted; nodes of any other type in the list
                // are skipped.
                if (changelistNode.ChangelistInfo.Type != ChangeListType.UserDefined)
                    continue;

                command.DeleteUserDefinedChangelist(
                    wkInfo,
                    changelistNode.ChangelistInfo.Name);
            }

            // The view is refreshed once after the loop, even when the list is empty or holds no
            // user-defined entries.
            refreshableView.Refresh();
        }

        public static void MoveToChangelist(
            WorkspaceInfo wkInfo,
            IRefreshableView refreshableView,
            List<ChangeInfo> changes,
            string targetChangelist)
        {
            // The changes are first gathered into mount point racks by ChangeListBuilder, so the
            // whole selection is moved with a single AddToUserDefinedChangelist call.
            List<MountPointRack> mountPointChanges = new List<MountPointRack>();

            foreach (ChangeInfo change in changes)
                ChangeListBuilder.AddToMountPointChanges(change, mountPointChanges);

            ChangelistContentsCmdImpl command = new ChangelistContentsCmdImpl(null);

            command.AddToUserDefinedChangelist(wkInfo,
                targetChangelist, mountPointChanges);

            refreshableView.Refresh();
        }

        /// <summary>
        /// Returns false when name, description and persistence all match the changelist being
        /// edited, which makes Edit skip the refresh. Name and description are compared with
        /// case-sensitive Equals, so renaming "Fixes" to "fixes" counts as a change.
        /// </summary>
        static bool EditChangelist(
            WorkspaceInfo wkInfo,
            ChangeListInfo changelistToEdit,
            ChangelistCreationData changelistCreationData)
        {
            ChangelistManagementCmdImpl command = new ChangelistManagementCmdImpl(null);

            bool hasNameChanged = !changelistToEdit.Name.Equals(changelistCreationData.ChangelistInfo.Name);
            bool hasDescriptionChanged = !changelistToEdit.Description.Equals(changelistCreationData.ChangelistInfo.Description);
            bool hasPersistentChanged = changelistToEdit.IsPersistent != changelistCreationData.ChangelistInfo.IsPersistent;

            if (!(hasNameChanged || hasDescriptionChanged || hasPersistentChanged))
                return false;

            // Only persistence differs here, so the Persistence action is sent with a null value
            // and the new flag.
            if (!hasNameChanged && !hasDescriptionChanged)
            {
                command.EditUserDefinedChangelist(
                    wkInfo,
                    changelistToEdit.Name, 
                    EditChangelistAction.Persistence, 
                    null,
                    changelistCreationData.ChangelistInfo.IsPersistent 
                        ? Persistence.Persistent : Persistence.NotPersistent);
                return true;
            }

            // Both calls below address the changelist by changelistToEdit.Name, so the description
            // is sent before the rename; each call also passes the new persistence flag. For
            // example, changing only the name from A to B issues a single Name call that targets A
            // with the value B.
            if (hasDescriptionChanged)
            {
                command.EditUserDefinedChangelist(
                    wkInfo,
                    changelistToEdit.Name, 
                    EditChangelistAction.Description, 
                    changelistCreationData.ChangelistInfo.Description,
                    changelistCreationData.ChangelistInfo.IsPersistent
                        ? Persistence.Persistent : Persistence.NotPersistent);
            }

            if (hasNameChanged)
            {
                command.EditUserDefinedChangelist(
                    wkInfo,
                    changelistToEdit.Name, 
                    EditChangelistAction.Name, 
                    changelistCreationData.ChangelistInfo.Name,
                    changelistCreationData.ChangelistInfo.IsPersistent
                        ? Persistence.Persistent : Persistence.NotPersistent);
            }

            return true;
        }
    }
}
