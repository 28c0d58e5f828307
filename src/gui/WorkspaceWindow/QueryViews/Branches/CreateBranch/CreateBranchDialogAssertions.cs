/*
 * Checks the arguments needed to let the user change the base branch. When that is not allowed,
 * nothing is checked; otherwise a null current or main branch throws ArgumentNullException, with
 * the current branch checked first.
 */
using System;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public static class CreateBranchDialogAssertions
    {
        public static void AssertValidBaseBranchChangeArguments(
            BranchInfo mainBranch,
            BranchInfo currentBranch,
            bool allowToChangeBaseBranch)
        {
            if (!allowToChangeBaseBranch)
                return;

            if (currentBranch == null)
                throw new ArgumentNullException("currentBranch");

            if (mainBranch == null)
                throw new ArgumentNullException("mainBranch");
        }
    }
}
