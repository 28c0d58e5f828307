/*
 * Validates a new-branch-group dialog and remembers the branch ids the user picked. ValidateDialog
 * fails when the specific-branches option is on and no branches are listed. It also runs a size
 * check (1000) and an object-name check on the tag text; any exception is displayed and turns into
 * false. SelectBranches stores the chosen ids and shows their names joined by commas. GetBranchIds
 * returns an empty list when the all-branches option is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class NewBranchGroupDialogLogic
    {
        public interface INewBranchGroupDialog
        {
            bool GetAllBranchesRadioButtonState();

            bool GetBranchesRadioButtonState();

            string GetBranchesText();

            string GetTagText();

            void SetBranchesText(string text);

            void ShowWarning(string warningText);
        }

        public NewBranchGroupDialogLogic(INewBranchGroupDialog newBranchGroupDialog)
        {
            mNewBranchGroupDialog = newBranchGroupDialog;
        }

        public bool ValidateDialog()
        {
            try
            {
                // Only the specific-branches option requires non-empty branch text.
                if (mNewBranchGroupDialog.GetBranchesRadioButtonState()
                    && string.IsNullOrEmpty(mNewBranchGroupDialog.GetBranchesText()))
                {
                    mNewBranchGroupDialog.ShowWarning(
                        PlasticLocalization.GetString(PlasticLocalization.Name.NoBranchSelected));

                    return false;
                }

                // Their return values are ignored, so a failed check stops validation only by
                // throwing. The catch below displays that exception and returns false.
                ArgumentsCheck.CheckFieldSize(
                    mNewBranchGroupDialog.GetTagText(), 
                    LocalizedField.GetSecuredPathField(), 1000);
                ArgumentsCheck.CheckObjectName(
                    mNewBranchGroupDialog.GetTagText(), 
                    LocalizedField.GetSecuredPathField());
            }
            catch (Exception ex)
            {
                ExceptionsHandler.DisplayException(ex);
                return false;
            }

            return true;
        }

        public void SelectBranches(List<BranchInfo> selectedBranches)
        {
            // Replaces any earlier selection rather than adding to it.
            mBranchIds = selectedBranches.Select(
                b => b.Id).ToList();

            mNewBranchGroupDialog.SetBranchesText(GetBranchesText(selectedBranches));
        }

        public List<long> GetBranchIds()
        {
            // The all-branches option yields an empty list. Otherwise this returns mBranchIds as
            // set by the last SelectBranches call, which is null before any call.
            return mNewBranchGroupDialog.GetAllBranchesRadioButtonState() ?
                new List<long>() : mBranchIds;
        }

        string GetBranchesText(List<BranchInfo> selectedBranches)
        {
            string branchesText = string.Empty;

            foreach (BranchInfo branch in selectedBranches)
            {
                branchesText += branch.Name + ", ";
            }

            // Trims the trailing separator: names a and b build "a, b, ", which becomes "a, b".
            return branchesText.Remove(branchesText.Length - 2);
        }

        List<long> mBranchIds;

        readonly INewBranchGroupDialog mNewBranchGroupDialog;
    }
}
