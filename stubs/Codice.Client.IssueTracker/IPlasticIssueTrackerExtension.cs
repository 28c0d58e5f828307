// Stand-in for IPlasticIssueTrackerExtension of the client core (Codice.Client.IssueTracker), which is not part of this project.
using System.Collections.Generic;

namespace Codice.Client.IssueTracker
{
    public interface IPlasticIssueTrackerExtension
    {
        void MarkTaskAsOpen(string taskId, string assignee);

        string GetExtensionName();

        List<PlasticTask> LoadTasks(List<string> taskIds);
    }
}
