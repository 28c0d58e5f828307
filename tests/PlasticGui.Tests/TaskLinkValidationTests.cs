/*
 * Checks two parts of task linking. When the issue tracker fails while tasks load, the dialog
 * stays open, progress stops, and the exception message becomes the only error. The task view
 * comparer orders tasks by numeric id or by assignee. xUnit builds a new class instance for each
 * test, so the recording fields start empty every time.
 */
using System;
using System.Collections.Generic;

using Codice.Client.IssueTracker;
using PlasticGui;
using PlasticGui.WorkspaceWindow.IssueTrackers;
using Xunit;

namespace PlasticGui.Tests
{
    public class TaskLinkValidationTests
    {
        [Fact]
        public void FailureOfTheIssueTrackerIsShownInTheProgressControls()
        {
            // The validation is given this list to fill, and a failed load must leave it empty.
            List<PlasticTask> tasksToBeLinked = new List<PlasticTask>();

            // UnreachableIssueTracker.LoadTasks throws for the requested id "42". The assertions
            // run right after the call, so the outcome must already be recorded when
            // AsyncValidation returns. The exception must reach the progress area as an error and
            // must not escape the call.
            SelectTasksToBeLinkedValidation.AsyncValidation(
                new List<PlasticTask>(), new List<string> { "42" }, tasksToBeLinked,
                new UnreachableIssueTracker(), mDialog, mProgress);

            Assert.False(mDialog.Closed);
            Assert.False(mProgress.InProgress);
            Assert.Equal("The issue tracker can't be reached", Assert.Single(mProgress.Errors));
            Assert.Empty(tasksToBeLinked);
        }

        [Fact]
        public void TasksAreSortedByNumericIdAndByAssigneeWithTheIdBreakingTies()
        {
            List<PlasticTask> tasks = new List<PlasticTask>
            {
                NewTask("10", "bob"), NewTask("9", null), NewTask("2", "ann"), NewTask("1", "bob")
            };

            // Ids compare as numbers, so "10" sorts after "9". A plain string order would give 1,
            // 10, 2, 9.
            tasks.Sort(new PlasticTaskViewComparer(
                PlasticLocalization.GetString(PlasticLocalization.Name.TaskIdColumn)));
            Assert.Equal(new[] { "1", "2", "9", "10" }, tasks.ConvertAll(task => task.Id));

            string assignee = PlasticLocalization.GetString(PlasticLocalization.Name.AssigneeColumn);
            // Task "9" has a null owner and sorts first as an empty assignee, then comes ann's
            // task. Bob's two tasks tie, and the numeric id puts "1" before "10".
            tasks.Sort(new PlasticTaskViewComparer(assignee));
            Assert.Equal(new[] { "9", "2", "1", "10" }, tasks.ConvertAll(task => task.Id));
            Assert.Equal(string.Empty, PlasticTaskView.GetColumnText(tasks[0], assignee));
        }

        /// <summary>
        /// The title is built from the id, and the owner may be null to model an unassigned task.
        /// </summary>
        static PlasticTask NewTask(string id, string owner)
        {
            PlasticTask result = new PlasticTask();
            result.Id = id;
            result.Title = "Task " + id;
            result.Owner = owner;
            return result;
        }

        /// <summary>
        /// Its LoadTasks always throws. The other members do nothing, because the validation test
        /// only needs a failing load.
        /// </summary>
        class UnreachableIssueTracker : IPlasticIssueTrackerExtension
        {
            public void MarkTaskAsOpen(string taskId, string assignee)
            {
            }

            public string GetExtensionName()
            {
                return "unreachable";
            }

            public List<PlasticTask> LoadTasks(List<string> taskIds)
            {
                throw new InvalidOperationException("The issue tracker can't be reached");
            }
        }

        /// <summary>
        /// Both recorders are readonly per-instance fields, and each test gets them fresh through
        /// xUnit's per-test construction.
        /// </summary>
        readonly RecordingDialogCloser mDialog = new RecordingDialogCloser();
        readonly RecordingProgressControls mProgress = new RecordingProgressControls();
    }
}
