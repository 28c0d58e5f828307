/*
 * Keeps an editable copy of one branch group's branch ids for an edit dialog. Each add or delete
 * changes that copy and pushes the whole list back to the view. When the dialog closes after OK,
 * it asks SecuredPathsViewLogic to check for an equivalent path, but only if the ids changed.
 * SetBranchGroup must be called first, because it creates the list and the group reference that
 * the other handlers use.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class EditBranchGroupDialogLogic
    {
        public interface IEditBranchGroupDialog
        {
            void SetupBranchesView(List<long> branches);

            List<long> ShowBranchSelectionDialog();

            List<long> GetSelectedBranches();
        }

        public EditBranchGroupDialogLogic(
            IEditBranchGroupDialog editBranchGroupDialog,
            SecuredPathsViewLogic securedPathsViewLogic)
        {
            mEditBranchGroupDialog = editBranchGroupDialog;
            mSecuredPathsViewLogic = securedPathsViewLogic;
        }

        /// <summary>
        /// Copies BrIds into a new list, so adding and deleting change only mBranches. The caller
        /// reads the result through GetBranchIds.
        /// </summary>
        public void SetBranchGroup(SecuredPathInfo branchGroup)
        {
            mBranchGroup = branchGroup;
            mBranches = new List<long>();
            mBranches.AddRange(mBranchGroup.BrIds);

            mEditBranchGroupDialog.SetupBranchesView(mBranches);
        }

        public void OnOkButtonClick()
        {
            // Arms the check in OnBranchGroupDialogClose. Closing without OK skips that check.
            mbCheckOnClosing = true;
        }

        public void OnAddBranchButtonClick()
        {
            List<long> addedBranches = mEditBranchGroupDialog.ShowBranchSelectionDialog();

            // A null result ends the handler with no change.
            if (addedBranches == null)
                return;

            foreach (long addedBranch in addedBranches)
            {
                // Adding never brings in a duplicate: adding {3,5} to {1,3} gives {1,3,5}.
                if (mBranches.Contains(addedBranch))
                    continue;

                mBranches.Add(addedBranch);
            }

            mEditBranchGroupDialog.SetupBranchesView(mBranches);
        }

        public void OnDeleteBranchButtonClick()
        {
            List<long> branchesToDelete = mEditBranchGroupDialog.GetSelectedBranches();

            foreach (long branchToDelete in branchesToDelete)
            {
                // List.Remove drops only the first matching id and ignores ids that are not
                // present.
                mBranches.Remove(branchToDelete);
            }

            mEditBranchGroupDialog.SetupBranchesView(mBranches);
        }

        public void OnBranchGroupDialogClose()
        {
            if (!mbCheckOnClosing)
                return;

            // Resets the flag so a later close event does not repeat the check.
            mbCheckOnClosing = false;

            // If the ids are unchanged, no equivalence check is needed.
            if (SecuredPathsViewLogic.AreTheSameIds(mBranchGroup.BrIds, mBranches))
                return;

            mSecuredPathsViewLogic.CheckEquivalentPathDoesntExist(
                mBranchGroup.Path, mBranches, mBranchGroup.Tag);
        }

        public long[] GetBranchIds()
        {
            // Returns a new array, so the caller cannot change the internal list.
            return mBranches.ToArray();
        }

        bool mbCheckOnClosing = false;

        SecuredPathInfo mBranchGroup;
        List<long> mBranches;

        readonly IEditBranchGroupDialog mEditBranchGroupDialog;
        readonly SecuredPathsViewLogic mSecuredPathsViewLogic;
    }
}
