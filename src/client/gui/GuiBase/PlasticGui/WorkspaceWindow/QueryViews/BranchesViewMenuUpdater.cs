/*
 * Returns the text after a branch name's last '/', e.g. "/main/task" gives "task".
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class BranchRenameUserInfo
    {
        public static string GetShortBranchName(string branchName)
        {
            int idx = branchName.LastIndexOf('/');
            if (idx == -1)
                return branchName;

            return branchName.Substring(idx + 1);
        }
    }
}
