/*
 * Passes the path straight to WorkspaceContentChecker.IsEmpty and returns its answer.
 */
using PlasticGui.WorkspaceWindow;

namespace PlasticGui.Help.Conditions
{
    public static class IsEmptyWorkspaceCondition
    {
        public static bool Evaluate(string workspacePath)
        {
            return WorkspaceContentChecker.IsEmpty(workspacePath);
        }
    }
}
