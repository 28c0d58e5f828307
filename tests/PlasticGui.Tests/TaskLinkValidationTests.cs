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
            List<PlasticTask> tasksToBeLinked = new List<PlasticTask>();

            SelectTasksToBeLinkedValidation.AsyncValidation(
                new List<PlasticTask>(), new List<string> { "42" }, tasksToBeLinked,
                new UnreachableIssueTracker(), mDialog, mProgress);

            Assert.False(mDialog.Closed);
            Assert.False(mProgress.InProgress);
            Assert.Equal("The issue tracker can't be reached", Assert.Single(mProgress.Errors));
            Assert.Empty(tasksToBeLinked);
        }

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

        readonly RecordingDialogCloser mDialog = new RecordingDialogCloser();
        readonly RecordingProgressControls mProgress = new RecordingProgressControls();
    }
}
