/*
 * Returns the text a task table shows in a column by comparing the column identifier with
 * localized column names and picking the task's Id, Title or Owner. Any other identifier gives an
 * empty string.
 */
using Codice.Client.IssueTracker;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.IssueTrackers
{
    public class PlasticTaskView
    {
        public static string GetColumnText(
            PlasticTask task,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.TaskIdColumn))
            {
                return task.Id;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.TaskTitleColumn))
            {
                return task.Title;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.AssigneeColumn))
            {
                // A task with no owner shows an empty cell rather than null.
                return task.Owner ?? string.Empty;
            }

            return string.Empty;
        }
    }
}
