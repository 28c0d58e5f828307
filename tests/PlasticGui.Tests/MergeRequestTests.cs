using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;
using PlasticGui.WorkspaceWindow.MergeRequest;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class MergeRequestTests : IDisposable
    {
        public MergeRequestTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "mergerequest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();
            mRepSpec = Plastic.API.CreateRepository(
                "server-" + Guid.NewGuid().ToString("N") + ":8087", "game").GetRepSpec();
            mMain = Plastic.API.GetMainBranch(mRepSpec);
            mTask = Plastic.API.CreateChildBranch(mRepSpec, mMain, "task001", "first task");
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void CreateMergeRequestStoresItAndReportsTheReviewerThatFailed()
        {
            MergeRequestCreationData data = new MergeRequestCreationData();
            data.SourceBranch = mTask;
            data.DestinationBranch = mMain;
            data.Title = "Task 001";
            data.Description = "Adds the first task";
            data.Reviewers.Add(new SEID("bob"));
            data.Reviewers.Add(new SEID(string.Empty));

            CallRecorder window, progress, launcher;
            CreateMergeRequest.Run(
                null, mRepSpec, data,
                CallRecorder.Create<IWorkspaceWindow>(out window),
                CallRecorder.Create<IProgressControls>(out progress),
                CallRecorder.Create<ILaunchCodeReviewWindow>(out launcher));

            ReviewInfo shown = (ReviewInfo)Assert.Single(launcher.CallsTo("Show"))[2];
            ReviewInfo stored = Plastic.API.GetReview(mRepSpec, shown.Id);
            Assert.Equal("Task 001", stored.Title);
            Assert.Equal(MergeRequestStatus.Open, stored.MergeRequestStatus);
            Assert.Equal(mMain.Id, stored.MergeDestinationBranchId);

            Assert.Equal("bob", Assert.Single(Plastic.API.GetReviewers(mRepSpec, shown.Id)).Reviewer.Data);

            CodeReviewCommentInfo description = (CodeReviewCommentInfo)Assert.Single(
                Plastic.API.GetReviewComments(mRepSpec, shown.Id));
            Assert.Equal("Adds the first task", TimelineCommentSpec.GetDescriptionData(description.Comment));

            string warning = (string)Assert.Single(progress.CallsTo("ShowWarning"))[0];
            Assert.Contains(PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeRequestPartialFailureReviewer, string.Empty), warning);
            Assert.Equal(3, window.CallsTo("RefreshView").Count);
        }

        [Fact]
        public void ReviewOfABranchIsAssignedToTheUserWhenSomeoneElseOwnsIt()
        {
            mTask.Owner = "alice";

            ReviewInfo review = BuildReviewInfo.FromBranch(mTask, mRepSpec.Server);

            Assert.Equal(ObjectType.Branch, review.TargetType);
            Assert.Equal(mTask.Id, review.TargetId);
            Assert.Equal(Environment.UserName, review.Assignee.Data);
            Assert.StartsWith(PlasticLocalization.GetString(
                PlasticLocalization.Name.ReviewOfBranchTitle, "/main/task001"), review.Title);
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly BranchInfo mMain;
        readonly BranchInfo mTask;
    }
}
