// Stand-in for WorkspaceSelector of the client core (Codice.CM.Common.Selectors), which is not part of this project.
namespace Codice.CM.Common.Selectors
{
    public class WorkspaceSelector
    {
        public string RepSpec;

        public string BranchName;
    }
}
