// Stand-in for IssueTrackerExtension of the client core (Codice.Client.BaseCommands): the issue-tracker extension of a repository.
using Codice.Client.IssueTracker;

namespace Codice.Client.BaseCommands
{
    public class IssueTrackerExtension
    {
        public IPlasticIssueTrackerExtension Extension;
    }
}
