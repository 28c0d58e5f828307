/*
 * Backs a dialog that creates a secured path. To browse for a path, it first fetches the
 * repository's main branch in the background and then opens a path explorer. When the dialog
 * closes after OK, it validates the typed path. OnSecurePathDialogClose returns true when the path
 * is empty or fails validation. It returns false when the path passes, or when no OK came before
 * the close. A static helper builds selector text that targets a branch from the repository root.
 */
using System;

using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class NewSecuredPathDialogLogic
    {
        public interface INewSecuredPathDialog
        {
            void SetPathText(string text);

            string GetPathText();

            string SelectPathUsingPathExplorer(
                BranchInfo mainBranch,
                RepositoryInfo repInfo,
                WorkspaceInfo wkInfo);
        }

        public NewSecuredPathDialogLogic(
            INewSecuredPathDialog newSecuredPathDialog,
            RepositoryInfo repInfo,
            WorkspaceInfo wkInfo,
            IGuiMessage guiMessage)
        {
            mNewSecuredPathDialog = newSecuredPathDialog;
            mRepInfo = repInfo;
            mWkInfo = wkInfo;
            mGuiMessage = guiMessage;
        }

        public void OnPathExploreButtonClick()
        {
            // The main-branch lookup below needs the repository spec.
            CmAssert.AssertIsNotNull(mRepInfo);

            BranchInfo mainBranch = null;

            // The first delegate makes the server call. The second runs afterwards and reads
            // either mainBranch or waiter.Exception.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate
                {
                    mainBranch = Plastic.API.GetMainBranch(mRepInfo.GetRepSpec());
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        // On failure the path explorer is not opened.
                        ExceptionsHandler.DisplayException(mGuiMessage, waiter.Exception);
                        return;
                    }

                    string selectedPath = 
                        mNewSecuredPathDialog.SelectPathUsingPathExplorer(
                            mainBranch, mRepInfo, mWkInfo);

                    // A null selection leaves the current path text unchanged.
                    if (selectedPath == null)
                        return;

                    mNewSecuredPathDialog.SetPathText(selectedPath);
                });
        }

        public void OnOkButtonClick()
        {
            mbCheckOnClosing = true;
        }

        public bool OnSecurePathDialogClose()
        {
            // Without a preceding OK nothing is validated, and the result is false.
            if (!mbCheckOnClosing)
                return false;

            mbCheckOnClosing = false;

            try
            {
                string pathText = mNewSecuredPathDialog.GetPathText();

                // CheckSecuredPathIsEmpty returns true when text is present. False means the path
                // is empty and a warning has already been shown.
                if (!CheckSecuredPathIsEmpty(pathText))
                    return true;

                // An exception from the size check (1000) or the path-name check is displayed and
                // the method returns true. Passing both returns false.
                ArgumentsCheck.CheckFieldSize(
                    pathText, LocalizedField.GetItemPathField(), 1000);
                ArgumentsCheck.CheckSecuredPathName(pathText);
                return false;
            }
            catch (Exception e)
            {
                ExceptionsHandler.DisplayException(mGuiMessage, e);
                return true;
            }
        }

        public static string GetSelectorForBranch(
            BranchInfo branch,
            RepositoryInfo repInfo)
        {
            // For a repository spec R and a branch named B, this gives three lines: repository
            // "R", then two spaces and path "/", then four spaces and smartbranch "B".
            // Environment.NewLine sets the line ending.
            return string.Format("repository \"{0}\"" + System.Environment.NewLine +
                "  path \"/\"" + System.Environment.NewLine +
                "    smartbranch \"{1}\"", repInfo.GetRepSpec(),
                    branch.BranchName);
        }

        bool CheckSecuredPathIsEmpty(string path)
        {
            if (!String.IsNullOrEmpty(path))
                return true;

            // An informative message only. The caller then returns true without running the other
            // checks.
            mGuiMessage.ShowMessage(
                PlasticLocalization.GetString(PlasticLocalization.Name.MsgWarning),
                PlasticLocalization.GetString(PlasticLocalization.Name.PleaseTypeAPath),
                GuiMessageType.Informative);

            return false;
        }

        bool mbCheckOnClosing = false;

        readonly IGuiMessage mGuiMessage;
        readonly RepositoryInfo mRepInfo;
        readonly WorkspaceInfo mWkInfo;
        readonly INewSecuredPathDialog mNewSecuredPathDialog;
    }
}
