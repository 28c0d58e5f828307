// Stand-in for IIssueTrackerExtension of the client core (Codice.Client.BaseCommands.IssueTracker), which is not part of this project.
namespace Codice.Client.BaseCommands.IssueTracker
{
    public interface IIssueTrackerExtension
    {
        IPlasticIssueTrackerExtensionFactory GetIssueTrackerExtensionFactory(string extensionDllFullPath);
    }
}
