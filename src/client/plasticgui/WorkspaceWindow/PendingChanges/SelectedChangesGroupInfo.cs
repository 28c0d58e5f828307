/*
 * Summarises a selection of pending changes in one pass. It counts the changes and ORs per-change
 * flags for directory, private, controlled, local, deleted, ignored and hidden-changed items. It
 * also keeps a file name, extension and workspace path common to all the changes, nulling each one
 * as soon as a change differs. Diff of workspace content applies only to a single selection. A
 * null change list yields an empty summary with a zero count and null lists.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Commands;

using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class SelectedChangesGroupInfo
    {
        public int SelectedCount;
        public bool IsAnyDirectorySelected;
        public bool IsAnyPrivateSelected;
        public bool IsAnyControlledSelected;
        public bool IsAnyLocalChangeSelected;
        public bool IsAnyDeletedSelected;
        public bool IsApplicableDiffWorkspaceContent;
        public FilesFilterPatternsInfo FilterInfo;
        public List<ChangeInfo> SelectedChanges;
        public List<ChangeListInfo> ChangelistsWithSelectedChanges;

        public static SelectedChangesGroupInfo BuildFromChangeInfos(
            string wkPath,
            List<ChangeInfo> changes,
            List<ChangeListInfo> changelistsWithSelectedChanges)
        {
            SelectedChangesGroupInfo result = new SelectedChangesGroupInfo();

            if (changes == null)
                return result;

            result.SelectedChanges = changes;
            result.ChangelistsWithSelectedChanges = changelistsWithSelectedChanges;

            foreach (ChangeInfo change in changes)
            {
                result.SelectedCount += 1;
                result.IsAnyDirectorySelected |= change.IsDirectory;
                // Private here means not controlled, so each change sets exactly one of these two
                // flags.
                result.IsAnyPrivateSelected |= !ChangeInfoType.IsControlled(change);
                result.IsAnyControlledSelected |= ChangeInfoType.IsControlled(change);
                result.IsAnyLocalChangeSelected |= ChangeInfoType.IsLocalChange(change);
                result.IsAnyDeletedSelected |= ChangeInfoType.IsDeleted(change);
                result.FilterInfo.IsAnyIgnoredSelected |= ChangeInfoType.IsIgnored(change);
                result.FilterInfo.IsAnyHiddenChangedSelected |= ChangeInfoType.IsHiddenChanged(change);

                string path = WorkspacePath.ClientToCM(change.GetFullPath(), wkPath);

                // The first change seeds the common values that later changes are compared
                // against. For example, a.cs and b.cs keep the common extension but clear
                // CommonName and CommonFullPath.
                if (result.SelectedCount == 1)
                {
                    result.IsApplicableDiffWorkspaceContent = DiffOperation.IsApplicableDiffWorkspaceContent(changes[0]);
                    result.FilterInfo.CommonName = Path.GetFileName(change.GetFullPath());
                    result.FilterInfo.CommonExtension = change.GetExtension();
                    result.FilterInfo.CommonFullPath = path;
                    continue;
                }

                result.IsApplicableDiffWorkspaceContent = false;

                if (result.FilterInfo.CommonName != Path.GetFileName(change.GetFullPath()))
                    result.FilterInfo.CommonName = null;

                if (result.FilterInfo.CommonExtension != change.GetExtension())
                    result.FilterInfo.CommonExtension = null;

                if (result.FilterInfo.CommonFullPath != path)
                    result.FilterInfo.CommonFullPath = null;
            }

            return result;
        }

        /// <summary>
        /// FilterInfo is created here so the build loop can set its fields without a null check.
        /// </summary>
        public SelectedChangesGroupInfo()
        {
            FilterInfo = new FilesFilterPatternsInfo();
        }
    }
}
