/*
 * Carries what is needed to link issue-tracker tasks: the extension, the tasks to link, a list of
 * strings for tasks to mark as open, and the issue-tracker user. The constructor stores the given
 * references as they are, and the fields are internal, so only code in the same assembly can reach
 * them.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.IssueTracker;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class TaskToBeLinkedData
    {
        internal IssueTrackerExtension IssueTrackerExtension;
        internal List<PlasticTask> LinkedTasks;
        internal List<string> MarkAsOpenTasks;
        internal string IssueTrackerUser;

        public TaskToBeLinkedData(
            IssueTrackerExtension issueTrackerExtension,
            List<PlasticTask> linkedTasks,
            List<string> markAsOpenTasks,
            string issueTrackerUser)
        {
            IssueTrackerExtension = issueTrackerExtension;
            LinkedTasks = linkedTasks;
            MarkAsOpenTasks = markAsOpenTasks;
            IssueTrackerUser = issueTrackerUser;
        }
    }
}
