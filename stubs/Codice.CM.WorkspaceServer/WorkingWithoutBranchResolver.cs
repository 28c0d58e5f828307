// Stand-in for WorkingWithoutBranchResolver of the workspace server (Codice.CM.WorkspaceServer): resolves no working branch.
namespace Codice.CM.WorkspaceServer
{
    public class WorkingWithoutBranchResolver : IWorkingBranchIdResolver
    {
    }
}
