/*
 * Supports the dialog that links issue-tracker tasks: the data it returns, parsing of
 * comma-separated task IDs, and validation before it closes. AsyncValidation merges the IDs of the
 * selected tasks with the typed IDs, dropping duplicates. It loads them through the extension on a
 * modal worker thread and appends the loaded tasks to the caller's list only when every ID
 * resolved. Errors appear through the progress controls and leave the dialog open; success or an
 * empty ID set closes it. TaskToMarkAsOpenData carries the extension, task ID and tracker user
 * together.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.IssueTracker;

namespace PlasticGui.WorkspaceWindow.IssueTrackers
{
    public class SelectTasksToBeLinkedData
    {
        public bool Result;
        public bool MarkAsOpen;
        public List<PlasticTask> LinkedTasks;

        public SelectTasksToBeLinkedData()
        {
            Result = false;
        }

        /// <summary>
        /// Result is not set here, so it keeps the default false.
        /// </summary>
        public SelectTasksToBeLinkedData(
            List<PlasticTask> linkedTasks,
            bool markAsOpen)
        {
            MarkAsOpen = markAsOpen;
            LinkedTasks = linkedTasks;
        }
    }

    public static class TaskIdParser
    {
        /// <summary>
        /// For IDs "12" and "15" the result is "12, 15".
        /// </summary>
        public static string GetTasksString(List<PlasticTask> tasks)
        {
            if (tasks.Count == 0)
                return string.Empty;

            return string.Join(TASK_ID_HUMAN_READABLE_SEPARATOR,
                GetTaskIdList(tasks).ToArray());
        }

        /// <summary>
        /// Splits on ',' and trims each piece, so "12, 15" gives "12" and "15". Empty pieces are
        /// kept: "" yields one empty ID, and "12,,15" yields an empty middle one.
        /// </summary>
        public static List<string> GetParsedTaskIds(
            string tasksString)
        {
            string[] taskIds = tasksString.Split(TASK_ID_SEPARATOR);

            List<string> finalTaskIds = new List<string>();

            foreach (string taskId in taskIds)
                finalTaskIds.Add(taskId.Trim());

            return finalTaskIds;
        }

        internal static List<string> GetTaskIdList(
            List<PlasticTask> tasks)
        {
            List<string> tasksIds = new List<string>();

            foreach (PlasticTask task in tasks)
                tasksIds.Add(task.Id);

            return tasksIds;
        }

        const char TASK_ID_SEPARATOR = ',';
        static readonly string TASK_ID_HUMAN_READABLE_SEPARATOR = ", ";
    }

    public static class SelectTasksToBeLinkedValidation
    {
        public static void AsyncValidation(
            List<PlasticTask> currentlySelectedTasks,
            List<string> taskIds,
            List<PlasticTask> tasksToBeLinked,
            IPlasticIssueTrackerExtension extension,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            List<string> taskIdsToBeLinked =
                GetTaskIdsToBeLinked(
                    currentlySelectedTasks, taskIds);

            // With nothing to validate, the dialog closes at once without contacting the tracker.
            if (taskIdsToBeLinked.Count == 0)
            {
                dialog.CloseDialog();
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.Validating));

            TaskLoadResult result = null;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate()
            {
                result = new TaskLoadResult(
                    extension.LoadTasks(taskIdsToBeLinked));

                // Returning before AddRange leaves the caller's list unchanged unless every ID
                // loaded.
                if (result.HasErrors)
                    return;

                tasksToBeLinked.AddRange(
                    result.LoadedTasks);
            },
                /*afterOperationDelegate*/ delegate()
            {
                progressControls.HideProgress();

                // Checked before result, because result stays null when LoadTasks throws.
                if (waiter.Exception != null)
                {
                    progressControls.ShowError(
                        ExceptionsHandler.GetCorrectExceptionMessage(
                            waiter.Exception));
                    return;
                }

                // Any null in the loaded list is reported as unknown IDs typed by hand.
                if (result.HasErrors)
                {
                    progressControls.ShowError(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.
                                UnknownTaskIdsInManualEntry));
                    return;
                }

                dialog.CloseDialog();
            });
        }

        /// <summary>
        /// Selected task IDs come first, then typed ones, each kept once by exact string match. For
        /// example, selected "3" with typed "3" and "7" gives "3", "7".
        /// </summary>
        static List<string> GetTaskIdsToBeLinked(
            List<PlasticTask> selectedTasks,
            List<string> taskIds)
        {
            List<string> tasksToBeLinked = new List<string>();

            foreach (string selectedTaskId in TaskIdParser.GetTaskIdList(selectedTasks))
            {
                if (tasksToBeLinked.Contains(selectedTaskId))
                    continue;

                tasksToBeLinked.Add(selectedTaskId);
            }

            foreach (string taskId in taskIds)
            {
                if (tasksToBeLinked.Contains(taskId))
                    continue;

                tasksToBeLinked.Add(taskId);
            }

            return tasksToBeLinked;
        }

        class TaskLoadResult
        {
            internal readonly bool HasErrors;
            internal readonly List<PlasticTask> LoadedTasks;

            internal TaskLoadResult(List<PlasticTask> loadedTasks)
            {
                LoadedTasks = loadedTasks;
                // A null list or any null entry counts as an error.
                HasErrors = loadedTasks == null ||
                    loadedTasks.Contains(null);
            }
        }
    }

    public class TaskToMarkAsOpenData
    {
        public TaskToMarkAsOpenData(
            IPlasticIssueTrackerExtension extension,
            string taskId,
            string issueTrackerUser)
        {
            Extension = extension;
            TaskId = taskId;
            IssueTrackerUser = issueTrackerUser;
        }

        internal IPlasticIssueTrackerExtension Extension;
        internal string TaskId;
        internal string IssueTrackerUser;
    }
}
