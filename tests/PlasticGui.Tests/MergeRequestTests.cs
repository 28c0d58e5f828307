using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.Common;
using Codice.CM.Common;
using IHeaderPanelOperations = PlasticGui.WorkspaceWindow.CodeReview.IHeaderPanelOperations;
using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;
using Codice.Client.Commands;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.MergeRequest;
using PlasticGui.WorkspaceWindow.MergeRequest.Conversation;
using PlasticGui.WorkspaceWindow.MergeRequest.Header;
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

            List<string> comments = new List<string>();
            foreach (CodeReviewCommentInfo comment in Plastic.API.GetReviewComments(mRepSpec, shown.Id))
                comments.Add(comment.Comment);
            Assert.Equal(new[] {
                TimelineCommentSpec.BuildDescriptionComment("Adds the first task"),
                TimelineCommentSpec.BuildRequestedReviewFromComment("bob") }, comments);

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

        [Fact]
        public void ConversationShowsTheDescriptionTheRenamedTitleAndTheRequestedReviewers()
        {
            ReviewInfo review = CreateMergeRequestReview();

            CallRecorder descriptionPanel;
            DescriptionPanelOperations description = new DescriptionPanelOperations(
                CallRecorder.Create<DescriptionPanelOperations.IDescriptionPanel>(out descriptionPanel),
                null, mRepSpec, review.Id);
            descriptionPanel.Answers["GetDescription"] = "Adds the first task";
            description.Initialize(null);
            description.AddDescription();
            description.UpdateDescription();

            CallRecorder titlePanel, guiMessage, header;
            TitlePanelOperations title = new TitlePanelOperations(
                mRepSpec, review.Id, true,
                CallRecorder.Create<IHeaderPanelOperations>(out header),
                CallRecorder.Create<IRefreshableView>(out _),
                CallRecorder.Create<IWorkspaceWindow>(out _),
                CallRecorder.Create<TitlePanelOperations.ITitlePanel>(out titlePanel),
                CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage));
            titlePanel.Answers["GetTitle"] = "Task 001 renamed";
            guiMessage.Answers["ShowYesNoCancelQuestion"] = GuiMessage.GuiMessageResponseButton.Positive;
            title.SetTitleDirty();
            title.HandleUnsavedTitle(out bool cancel);

            Plastic.API.AddReviewer(mRepSpec, review.Id, new SEID("bob"));

            CallRecorder differences;
            List<ConversationComment> conversation = BuildConversationComments.FromList(
                mRepSpec, mTask, Plastic.API.GetReviewComments(mRepSpec, review.Id),
                CallRecorder.Create<IGetDifferences>(out differences));

            Assert.Single(descriptionPanel.CallsTo("ShowNoDescriptionPanel"));
            ConversationComment shownDescription =
                (ConversationComment)Assert.Single(descriptionPanel.CallsTo("ShowDescriptionPanel"))[0];
            Assert.Equal("Adds the first task", shownDescription.GetText());
            Assert.False(shownDescription.CanBeDeleted());

            Assert.Equal("Task 001 renamed", Plastic.API.GetReview(mRepSpec, review.Id).Title);
            Assert.Single(header.CallsTo("ReloadReview"));

            Assert.Equal(3, CommentClassifier.GetTodayComments(conversation).Count());
            ConversationComment renamed = conversation.Single(
                comment => comment.CommentType == ConversationComment.Type.RenamedTitle);
            Assert.True(renamed.TryGetRenamedTitleData(out string oldTitle, out string newTitle));
            Assert.Equal(new[] { "Task 001", "Task 001 renamed" }, new[] { oldTitle, newTitle });
            ConversationComment requested = conversation.Single(
                comment => comment.CommentType == ConversationComment.Type.RequestedReviewFrom);
            Assert.Equal("bob", Assert.Single(requested.RequestedFrom).Name);
        }

        [Fact]
        public void CommentsAreClassifiedByDayFromTheDayItIsNow()
        {
            CodeReviewCommentInfo info = new CodeReviewCommentInfo();
            info.LocalTimeStamp = new DateTime(2026, 3, 10, 23, 59, 0);
            List<ConversationComment> comments = new List<ConversationComment> {
                new ConversationComment(info, ConversationComment.Type.Comment, null) };

            try
            {
                CommentClassifier.DateTimeForTesting = new DateTime(2026, 3, 11, 0, 1, 0);
                Assert.Single(CommentClassifier.GetYesterdayComments(comments));
                Assert.Empty(CommentClassifier.GetTodayComments(comments));

                CommentClassifier.DateTimeForTesting = new DateTime(2026, 3, 17);
                Assert.Single(CommentClassifier.GetLastWeekComments(comments));

                CommentClassifier.DateTimeForTesting = new DateTime(2026, 3, 18);
                Assert.Empty(CommentClassifier.GetLastWeekComments(comments));
                Assert.Single(CommentClassifier.GetMoreThanAWeekAgoComments(comments));
            }
            finally
            {
                CommentClassifier.DateTimeForTesting = null;
            }
        }

        ReviewInfo CreateMergeRequestReview()
        {
            MergeRequestCreationData data = new MergeRequestCreationData();
            data.SourceBranch = mTask;
            data.DestinationBranch = mMain;
            data.Title = "Task 001";
            return Plastic.API.CreateReview(mRepSpec, BuildReviewInfo.ForMergeRequest(data));
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly BranchInfo mMain;
        readonly BranchInfo mTask;
    }
}
