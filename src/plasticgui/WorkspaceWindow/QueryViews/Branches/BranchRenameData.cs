/*
 * Carries a branch rename request and checks the new name before the rename dialog closes.
 * BranchRenameData holds the repository, the branch, the trimmed new name and a Result flag, which
 * BranchOperations.RenameBranch requires to be true before renaming. AsyncValidation first rejects
 * a name equal to the current short name or one that fails the syntax check. It then checks in a
 * modal waiter whether the name already exists, and closes the dialog only when every check
 * passed.
 */
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public struct BranchRenameData
    {
        public bool Result;

        internal RepositorySpec RepSpec;
        internal BranchInfo BranchInfo;
        internal string NewName;

        public BranchRenameData(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            string newName)
        {
            Result = false;
            RepSpec = repSpec;
            BranchInfo = branchInfo;
            // Trimmed once here, so validation and the rename see the same name; newName must not
            // be null.
            NewName = newName.Trim();
        }
    }

    public class BranchRenameValidation
    {
        public static void AsyncValidation(
            BranchRenameData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            // Compared with the short form of the current name, so entering the unchanged name
            // shows an error instead of renaming.
            if (data.NewName == GetShorten.BranchNameFromString(data.BranchInfo.Name))
            {
                progressControls.ShowError(PlasticLocalization.
                    GetString(PlasticLocalization.Name.ProvideDifferentBranchName));
                return;
            }

            string errorMessage;
            if (!InputValidator.IsValidBranchName(data.NewName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The existence check is made under the parent of the branch being renamed. A
                    // non-empty errorMessage written here keeps the dialog open.
                    InputValidator.CheckBranchExists(
                        data.RepSpec,
                        data.BranchInfo.ParentBranch,
                        data.NewName, out errorMessage);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    dialog.CloseDialog();
                });
        }
    }
}
