// Stand-in for PlasticTask of the client core (Codice.Client.IssueTracker), which is not part of this project.
namespace Codice.Client.IssueTracker
{
    public class PlasticTask
    {
        public string Id;
        public string Title;
        public string Owner;
    }
}
