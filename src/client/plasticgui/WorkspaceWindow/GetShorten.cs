/*
 * Forwards BranchNameFromString to Topbar.GetShorten.BranchName and returns its result unchanged.
 */
namespace PlasticGui.WorkspaceWindow
{
    public static class GetShorten
    {
        public static string BranchNameFromString(string branchName)
        {
            return Topbar.GetShorten.BranchName(branchName);
        }
    }
}
