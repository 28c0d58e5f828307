/*
 * Drives CodeReviewOperations, the logic behind the merge request window, against a real
 * repository while a CallRecorder stands in for the window. Each test can then check both what was
 * stored through Plastic.API and what the window was told to show. The constructor creates a task
 * child of the main branch, opens a merge request from it into main, and initializes the
 * operations with fakes for help, progress, diffs and refresh. Tests call LoadReview before any
 * panel action and then read the last recorded SetReviewInfo, SetMergeInfo or
 * SetSubscriptionStatus call, taking its arguments by position.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.MergeRequest;
using PlasticGui.WorkspaceWindow.MergeRequest.Conversation;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.Security;
using Xunit;

namespace PlasticGui.Tests
{
    public class CodeReviewWindowTests : RepositoryTest
    {
        public CodeReviewWindowTests()
        {
            mMain = Plastic.API.GetMainBranch(mRepSpec);
            mTask = Plastic.API.CreateChildBranch(mRepSpec, mMain, "task", string.Empty);
            MergeRequestCreationData data = new MergeRequestCreationData();
            data.SourceBranch = mTask;
            data.DestinationBranch = mMain;
            data.Title = "Task";
            mReview = Plastic.API.CreateReview(mRepSpec, BuildReviewInfo.ForMergeRequest(data));

            // Of all the collaborators only the window is a recorder; the rest are inert fakes, so
            // only window calls can be checked.
            mOperations = new CodeReviewOperations(
                GuiHelpEvents.InitFromFile(Path.Combine(mTempFolder, "guihelp")),
                CallRecorder.Create<CodeReviewOperations.IMergeRequestWindow>(out mWindow),
                Fake<IPreviewGeneratorFactory>.Create(), Fake<PlasticGui.Diff.IGetDifferences>.Create(),
                Fake<IProgressControls>.Create(), Fake<IProgressControls>.Create(), mGuiMessage);
            mOperations.Initialize(
                mRepSpec, mTask, mReview, new BranchResolver(), Fake<ShowHelp.IHelpPanel>.Create(),
                new CodeReviewState(), Fake<OpenedCodeReviewWindows.IRefreshableCodeReviewWindow>.Create(),
                Fake<IRefreshableView>.Create(), Fake<IWorkspaceWindow>.Create());
        }

        [Fact]
        public void ReviewWindowManagesReviewersStatusSubscriptionCommentsAndTheMergeRequestState()
        {
            mOperations.LoadReview();

            // SetSubtitle gets the source branch id as its second argument and the branch list,
            // which must include main, as its third.
            object[] subtitle = mWindow.CallsTo("SetSubtitle").Last();
            Assert.Equal(mTask.Id, subtitle[1]);
            Assert.Contains(((List<BranchInfo>)subtitle[2]), branch => branch.Id == mMain.Id);

            UserGroupData bob = new UserGroupData(new SEID("bob"));
            bob.Result = true;
            // AddReviewer asks the window for a user; this answer returns one with Result set to
            // true, as if the dialog had been accepted.
            mWindow.Answers["AskForUser"] = bob;
            ((IReviewersPanelOperations)mOperations).AddReviewer();
            // SetReviewInfo's third argument is the reviewer list, which must now hold exactly the
            // added user, not marked as the author.
            Reviewer shown = Assert.Single((List<Reviewer>)mWindow.CallsTo("SetReviewInfo").Last()[2]);
            Assert.Equal(new object[] { "bob", false }, new object[] { shown.Name, shown.IsAuthor });
            ((PlasticGui.WorkspaceWindow.CodeReview.IEmailSubscriptionStatusOperations)mOperations).SubscribeCurrentUser();

            IConversationDetailsPanelOperations conversation = mOperations;
            conversation.AddComment("Looks fine", Fake<IProgressControls>.Create(), () => { });
            CodeReviewCommentInfo question = new CodeReviewCommentInfo();
            // The question is created directly through the API and only its Id is filled in; the
            // reply is then found by a ParentCommentId that matches it.
            question.Id = Plastic.API.CreateComment(mRepSpec, mReview.Id, NewCodeReviewComment.CreateTimelineComment("Why?"));
            conversation.AddReplyComment("Speed", question, Fake<IProgressControls>.Create(), () => { });
            CodeReviewCommentInfo reply = Plastic.API.GetReviewComments(mRepSpec, mReview.Id).Cast<CodeReviewCommentInfo>()
                .Single(comment => comment.ParentCommentId == question.Id);
            reply.Comment = "Speed and size";
            conversation.Edit(reply, Fake<IProgressControls>.Create());
            // Edit must write the changed Comment text back to the server, not only to the local
            // object.
            Assert.Equal("Speed and size", Plastic.API.GetReviewComment(mRepSpec, mReview.Id, reply.Id).Comment);
            conversation.Delete(reply);
            Assert.DoesNotContain(Plastic.API.GetReviewComments(mRepSpec, mReview.Id).Cast<CodeReviewCommentInfo>(),
                comment => comment.Id == reply.Id);

            conversation.CloseMergeRequest("done", Fake<IProgressControls>.Create(), () => { });
            Assert.Equal(MergeRequestStatus.Closed, Plastic.API.GetReview(mRepSpec, mReview.Id).MergeRequestStatus);
            // Reopening straight after closing must leave the status Open again, as the last
            // assertion checks.
            conversation.ReopenMergeRequest(null, Fake<IProgressControls>.Create(), () => { });

            Assert.Equal("bob", Assert.Single(Plastic.API.GetReviewers(mRepSpec, mReview.Id)).Reviewer.Data);
            // Subscription is checked through the last status the window was given, not through
            // the server.
            Assert.True(((SubscriptionStatus)mWindow.CallsTo("SetSubscriptionStatus").Last()[0]).IsSubscribed);
            Assert.Contains(Plastic.API.GetReviewComments(mRepSpec, mReview.Id).Cast<CodeReviewCommentInfo>(),
                comment => comment.Comment == "Looks fine");
            Assert.Equal(MergeRequestStatus.Open, Plastic.API.GetReview(mRepSpec, mReview.Id).MergeRequestStatus);
        }

        [Fact]
        public void ReviewerStatusDraftStateAndTheHiddenBranchAreShownAfterEachChange()
        {
            SEID me = Plastic.API.GetCurrentUser(mRepSpec.Server).User;
            // The current user is added as a reviewer before LoadReview, so the status panel has
            // an entry of theirs to update.
            Plastic.API.AddReviewer(mRepSpec, mReview.Id, me);
            mOperations.LoadReview();
            IConversationDetailsPanelOperations conversation = mOperations;

            ((IStatusPanelOperations)mOperations).UpdateCurrentReviewerStatus(CodeReviewStatus.Approved, "ok");
            // SetReviewInfo's second argument carries the current reviewer's status.
            Assert.Equal(CodeReviewStatus.Approved, mWindow.CallsTo("SetReviewInfo").Last()[1]);

            ((IReviewersPanelOperations)mOperations).ReRequestReview(me);
            // Re-requesting a review resets the stored status of that reviewer from Approved to
            // Unknown.
            Assert.Equal(CodeReviewStatus.Unknown,
                Assert.Single(Plastic.API.GetReviewers(mRepSpec, mReview.Id)).Status);

            conversation.ConvertToDraft(null, Fake<IProgressControls>.Create(), () => { });
            // SetMergeInfo's second argument is the merge request status, which goes to Draft here
            // and back to Open below.
            Assert.Equal(MergeRequestStatus.Draft, mWindow.CallsTo("SetMergeInfo").Last()[1]);
            conversation.MarkAsOpen(null, Fake<IProgressControls>.Create(), () => { });
            Assert.Equal(MergeRequestStatus.Open, mWindow.CallsTo("SetMergeInfo").Last()[1]);

            ((ICompletedMergeRequestStatusPanelOperations)mOperations).HideBranch();
            // SetMergeInfo's seventh argument, index 6, is the hidden flag of the branch.
            Assert.True((bool)mWindow.CallsTo("SetMergeInfo").Last()[6]);

            conversation.UnhideBranch();
            ((IReviewersPanelOperations)mOperations).RemoveReviewer(me);
            Assert.False((bool)mWindow.CallsTo("SetMergeInfo").Last()[6]);
            // After the reviewer is removed the review has no reviewers left.
            Assert.Empty(Plastic.API.GetReviewers(mRepSpec, mReview.Id));
        }

        readonly BranchInfo mMain;
        readonly BranchInfo mTask;
        readonly ReviewInfo mReview;
        readonly CodeReviewOperations mOperations;
        readonly CallRecorder mWindow;
    }
}
