/*
 * Drives the secured-paths tree of the permissions dialog, whose items are either plain path
 * strings or SecuredPathInfo branch groups under them. Add, edit and remove actions open dialogs
 * through ISecuredPathsView and ask for confirmation through IGuiMessage. The results are staged
 * in a PathsTable, whose pending add, edit and remove lists are exposed as properties. After each
 * change, SetupFullDisplayInfo re-renders the tree and forwards the current selection to
 * PermissionsDialogLogic. Completed edits and deletions enable the dialog's apply button.
 * Initialize must be called before any action, since it supplies the real table and the dialog
 * objects.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class SecuredPathsViewLogic
    {
        public struct NewSecuredPathDialogResult
        {
            public bool Canceled;
            public string SecuredPath;
            public bool DefineBranchesAfterClose;
        }

        public struct NewBranchGroupDialogResult
        {
            public bool Canceled;
            public string BranchesTag;
            public List<long> BranchIds;
        }

        public struct EditBranchGroupDialogResult
        {
            public bool Canceled;
            public long[] BranchIds;
        }

        public interface ISecuredPathsView
        {
            void SetupPathsView(PathsTable paths);

            void SelectFirstItem();

            object GetSelectedPath();

            NewSecuredPathDialogResult ShowNewSecuredPathDialog();

            NewBranchGroupDialogResult ShowNewBranchGroupDialog();

            EditBranchGroupDialogResult ShowEditBranchGroupDialog(SecuredPathInfo branchGroup);
        }

        public SecuredPathsViewLogic(
            ISecuredPathsView securedPathsView,
            IGuiMessage guiMessage)
        {
            mSecuredPathsView = securedPathsView;
            mGuiMessage = guiMessage;
            // An empty table lets the pending-change properties be read before Initialize replaces
            // it.
            mPathsTable = new PathsTable(new List<SecuredPathInfo>());
        }

        public List<SecuredPathInfo> PathsToAdd
        {
            get { return mPathsTable.SecuredPathsToAdd; }
        }

        public Dictionary<SecuredPathInfo, long[]> PathsToEdit
        {
            get { return mPathsTable.SecuredPathsToEdit; }
        }

        public List<SecuredPathInfo> PathsToRemove
        {
            get { return mPathsTable.SecuredPathsToRemove; }
        }

        public void Initialize(
            PathsTable pathsTable,
            PermissionsDialogLogic permissionsDialogLogic,
            PermissionsDialogLogic.IPermissionsDialog permissionsDialog)
        {
            mPathsTable = pathsTable;
            mPermissionsDialogLogic = permissionsDialogLogic;
            mPermissionsDialog = permissionsDialog;

            SetupFullDisplayInfo();
        }

        /// <summary>
        /// Either dialog can cancel the whole add. Without DefineBranchesAfterClose, the group gets
        /// an empty tag and no branch IDs, which GetBranchGroupText shows as all branches.
        /// </summary>
        public void OnAddButtonClick(RepId repId)
        {
            NewSecuredPathDialogResult dialogResult = mSecuredPathsView.ShowNewSecuredPathDialog();

            if (dialogResult.Canceled)
                return;

            string branchesTag = string.Empty;
            List<long> branchIds = new List<long>();
            if (dialogResult.DefineBranchesAfterClose)
            {
                NewBranchGroupDialogResult newBranchGroupResult = mSecuredPathsView.ShowNewBranchGroupDialog();
                if (newBranchGroupResult.Canceled)
                    return;

                branchesTag = newBranchGroupResult.BranchesTag;
                branchIds = newBranchGroupResult.BranchIds;
            }

            CreateSecuredPath(dialogResult.SecuredPath, repId, branchIds, branchesTag);
        }

        public void OnEditButtonClick(RepId repId)
        {
            object pathToEdit = mSecuredPathsView.GetSelectedPath();

            // A selected branch group has its branch IDs edited; a selected plain path gets a new
            // branch group created under it instead.
            if (pathToEdit is SecuredPathInfo)
            {
                SecuredPathInfo securedPath = (SecuredPathInfo)pathToEdit;

                EditBranchGroupDialogResult editBranchGroupResult = mSecuredPathsView.ShowEditBranchGroupDialog(
                    securedPath);

                if (editBranchGroupResult.Canceled)
                    return;

                EditPath(securedPath, editBranchGroupResult.BranchIds);

                SetupFullDisplayInfo();

                OnAclInfoChanged();
            }
            else
            {
                NewBranchGroupDialogResult editPathBranchesResult = mSecuredPathsView.ShowNewBranchGroupDialog();

                if (editPathBranchesResult.Canceled)
                    return;

                CreateSecuredPath(
                    (string)pathToEdit,
                    repId,
                    editPathBranchesResult.BranchIds,
                    editPathBranchesResult.BranchesTag);
            }
        }

        public void OnRemoveButtonClick()
        {
            object pathToRemove = mSecuredPathsView.GetSelectedPath();

            if (pathToRemove is SecuredPathInfo)
            {
                DeleteSecuredPath((SecuredPathInfo)pathToRemove);
                return;
            }

            // Anything that is not a branch group is treated as a path string, and after
            // confirmation the whole path is removed.
            DeletePath((string)pathToRemove);
        }

        public List<SecuredPathInfo> GetSecuredPaths(string path)
        {
            return mPathsTable.GetSecuredPaths(path);
        }

        public void SetSelectedPath(object path)
        {
            mSelectedPath = path;
        }

        /// <summary>
        /// Strings compare with Equals, so a string never matches a SecuredPathInfo. Two groups
        /// match when path, tag and branch count agree and every selected ID is among the
        /// candidate's IDs, so [1, 2] matches [2, 1]. Dictionary.Add throws if the candidate lists
        /// the same ID twice.
        /// </summary>
        public bool IsSelectedPath(object path)
        {
            if (mSelectedPath == null)
                return false;
            if (
                (path is string) ||
                (mSelectedPath is string))
            {
                return mSelectedPath.Equals(path);
            }

            SecuredPathInfo securedPathSelected = (SecuredPathInfo)mSelectedPath;
            SecuredPathInfo securedPath = (SecuredPathInfo)path;

            if (!securedPath.Path.Equals(securedPathSelected.Path))
                return false;
            if (!securedPath.Tag.Equals(securedPathSelected.Tag))
                return false;
            if (!securedPath.BrIds.Length.Equals(securedPathSelected.BrIds.Length))
                return false;

            Dictionary<long, long> aux = new Dictionary<long, long>();
            foreach (long id in securedPath.BrIds)
            {
                aux.Add(id, 0);
            }

            foreach (long id in securedPathSelected.BrIds)
            {
                if (!aux.ContainsKey(id))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Null or empty BrIds means all branches. Otherwise the text is the optional tag plus a
        /// colon, followed by the branch names each followed by a comma and space. The last two
        /// characters are then trimmed, so tag qa with branches main and fix becomes qa: main, fix.
        /// </summary>
        public static string GetBranchGroupText(SecuredPathInfo branchGroup, RepositoryInfo repInfo)
        {
            string result = string.Empty;
            if (branchGroup.BrIds == null || branchGroup.BrIds.Length == 0)
            {
                return PlasticLocalization.GetString(PlasticLocalization.Name.AllBranches);
            }

            if (branchGroup.Tag != null && branchGroup.Tag != string.Empty)
            {
                result = branchGroup.Tag + ": ";
            }

            foreach (long id in branchGroup.BrIds)
            {
                // Each ID is resolved to its name through BranchCache for the given repository.
                BranchInfo branchInfo = BranchCache.GetBranch(repInfo, id);
                result += branchInfo.Name + ", ";
            }

            return result.Remove(result.Length - 2);
        }

        /// <summary>
        /// An equivalent group (same path, tag and ID set) still waiting to be removed is revived
        /// by taking it off the remove list, instead of creating a new object. Otherwise the dialog
        /// logic creates the group; if it returns null, the method stops without changes. The
        /// result is added, selected and displayed.
        /// </summary>
        public void CreateSecuredPath(
            string path,
            RepId repId,
            List<long> brIds,
            string tag)
        {
            SecuredPathInfo securedPath = GetCandidateFromPendingsToDelete(path, brIds, tag);
            if (securedPath != null)
                mPathsTable.SecuredPathsToRemove.Remove(securedPath);
            else
                securedPath = DoCreateSecuredPath(path, repId, brIds, tag);

            if (securedPath == null)
                return;

            mPathsTable.AddPath(securedPath);

            mSelectedPath = securedPath;
            SetupFullDisplayInfo();
        }

        public void EditPath(SecuredPathInfo securedPath, long[] brIds)
        {
            mPathsTable.EditPath(securedPath, brIds);
        }

        public void DeletePath(string pathName)
        {
            bool bConfirm = mGuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteSecuredPath),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteSelectedSecuredPath) +
                    System.Environment.NewLine + PlasticLocalization.GetString(PlasticLocalization.Name.ContinueQuestion));

            if (!bConfirm)
                return;

            mPathsTable.RemovePath(pathName);

            SetupFullDisplayInfo();

            OnAclInfoChanged();
        }

        public void DeleteSecuredPath(SecuredPathInfo securedPath)
        {
            bool bConfirm = mGuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteBranchGroup),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteSelectedBranchGroup) +
                    System.Environment.NewLine + PlasticLocalization.GetString(PlasticLocalization.Name.ContinueQuestion));

            if (!bConfirm)
                return;

            mPathsTable.RemovePath(securedPath);

            // After a group is deleted, its parent path string becomes the selection.
            mSelectedPath = securedPath.Path;

            SetupFullDisplayInfo();

            OnAclInfoChanged();
        }

        /// <summary>
        /// With bAfterOperation, the stored selection is forwarded without asking the view, as
        /// SetupFullDisplayInfo does after re-rendering. Otherwise the view's selection is read and
        /// forwarded only when it differs from the stored one. Path strings reach the dialog logic
        /// as null because of the as cast.
        /// </summary>
        public void OnSelectedPathChanged(bool bAfterOperation)
        {
            if (bAfterOperation)
            {
                mPermissionsDialogLogic.OnSelectedPathChanged(mSelectedPath as SecuredPathInfo);
                return;
            }


            object newSelectedPath = mSecuredPathsView.GetSelectedPath();

            if (mSelectedPath != null && mSelectedPath.Equals(newSelectedPath))
                return;

            mSelectedPath = newSelectedPath;

            mPermissionsDialogLogic.OnSelectedPathChanged(newSelectedPath as SecuredPathInfo);
        }

        /// <summary>
        /// Throws CmException with this key when an equivalent group already exists under the path;
        /// returns normally otherwise.
        /// </summary>
        public void CheckEquivalentPathDoesntExist(string path, List<long> branchesIds, string tag)
        {
            List<SecuredPathInfo> securedPaths = mPathsTable.GetSecuredPaths(path);

            if (FetchPathOnTable(securedPaths, path, branchesIds, tag) == null)
                return;

            throw new CmException("PATH_ALREADY_EXISTS_BRANCHES_UPDATE");
        }

        /// <summary>
        /// Requires equal lengths and every old ID to be found in the new list, so [3, 4] and [4,
        /// 3] are the same. List.Contains makes the cost grow with the product of the two sizes.
        /// </summary>
        public static bool AreTheSameIds(long[] oldIds, List<long> newIds)
        {
            if (oldIds.Length != newIds.Count)
                return false;

            foreach (long id in oldIds)
            {
                if (!newIds.Contains(id))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Scans paths in table order, testing each path before its groups. Returns the first item
        /// matching the stored selection, or null.
        /// </summary>
        public object GetItemToSelect()
        {
            foreach (string secPath in mPathsTable.GetPaths())
            {
                if (IsSelectedPath(secPath))
                    return secPath;

                foreach (SecuredPathInfo subSecPath in GetSecuredPaths(secPath))
                {
                    if (IsSelectedPath(subSecPath))
                        return subSecPath;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends each added path to the given list in place, without removing duplicates. A list
        /// is created only when the input is null and something is pending; with nothing pending,
        /// the input is returned unchanged.
        /// </summary>
        public static List<string> IncludeNewlyAddedPathsInExpansion(
            List<SecuredPathInfo> pathsToAdd, List<string> expandedPaths)
        {
            if (pathsToAdd == null ||
                pathsToAdd.Count == 0)
                return expandedPaths;

            if (expandedPaths == null)
                expandedPaths = new List<string>();

            foreach (SecuredPathInfo pathToAdd in pathsToAdd)
                expandedPaths.Add(pathToAdd.Path);

            return expandedPaths;
        }

        /// <summary>
        /// A stored selection skips SelectFirstItem. A CmException is shown to the user, while
        /// other exceptions propagate. The finally block forwards the selection in every case,
        /// including the early return.
        /// </summary>
        void SetupFullDisplayInfo()
        {
            try
            {
                mSecuredPathsView.SetupPathsView(mPathsTable);

                if (mSelectedPath != null)
                    return;

                mSecuredPathsView.SelectFirstItem();
            }
            catch (CmException ex)
            {
                ExceptionsHandler.DisplayException(mGuiMessage, ex);
            }
            finally
            {
                OnSelectedPathChanged(true);
            }
        }

        SecuredPathInfo OnSecuredPathCreated(SecuredPathInfo path)
        {
            return mPermissionsDialogLogic.SecuredPathCreated(path);
        }

        void OnAclInfoChanged()
        {
            mPermissionsDialog.EnableApplyButton();
        }

        SecuredPathInfo GetCandidateFromPendingsToDelete(
            string path, List<long> branchesIds, string tag)
        {
            return FetchPathOnTable(mPathsTable.SecuredPathsToRemove, path, branchesIds, tag);
        }

        static SecuredPathInfo FetchPathOnTable(
            List<SecuredPathInfo> listToFetch,
            string path, List<long> branchesIds, string tag)
        {
            foreach (SecuredPathInfo securedPath in listToFetch)
            {
                if (IsSecuredPathEquivalent(securedPath, path, branchesIds, tag))
                    return securedPath;
            }

            return null;
        }

        static bool IsSecuredPathEquivalent(
            SecuredPathInfo securedPath,
            string path, List<long> branchesIds, string tag)
        {
            return securedPath.Path.Equals(path) &&
                   securedPath.Tag.Equals(tag) &&
                   AreTheSameIds(securedPath.BrIds, branchesIds);
        }

        SecuredPathInfo DoCreateSecuredPath(
            string path, RepId repId, List<long> brIds, string tag)
        {
            SecuredPathInfo securedPath = new SecuredPathInfo();
            securedPath.RepId = repId;
            securedPath.Path = path;
            securedPath.Tag = tag;
            // ToArray gives the group its own array, so later changes to brIds do not reach it.
            securedPath.BrIds = brIds.ToArray();

            return OnSecuredPathCreated(securedPath);
        }

        ISecuredPathsView mSecuredPathsView;
        IGuiMessage mGuiMessage;
        PathsTable mPathsTable;

        PermissionsDialogLogic mPermissionsDialogLogic;
        PermissionsDialogLogic.IPermissionsDialog mPermissionsDialog;

        /// <summary>
        /// Holds a path string, a SecuredPathInfo, or null when nothing is selected yet.
        /// </summary>
        object mSelectedPath;
    }
}
