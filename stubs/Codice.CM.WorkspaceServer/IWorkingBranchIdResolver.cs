// Stand-in for IWorkingBranchIdResolver of the workspace server (Codice.CM.WorkspaceServer): how an operation finds the working branch.
namespace Codice.CM.WorkspaceServer
{
    public interface IWorkingBranchIdResolver
    {
    }
}
