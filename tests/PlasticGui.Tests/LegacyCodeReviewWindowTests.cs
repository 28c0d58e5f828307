/*
 * Drives a branch code review through CodeReviewOperations against the repository that
 * RepositoryTest provides. A review is created on a new child branch with the current user as
 * reviewer, and the operations are initialised on it and loaded. Comments, a reply, an edit, a
 * status change and a deletion are then made through the conversation and status interfaces.
 * Results are read back from the server through Plastic.API, while the window is a CallRecorder
 * whose recorded calls show what the operations pushed to the UI.
 */
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.CodeReview;
using PlasticGui.WorkspaceWindow.MergeRequest;
using Xunit;

using CodeReviewOperations = PlasticGui.WorkspaceWindow.CodeReview.CodeReviewOperations;
using CodeReviewState = PlasticGui.WorkspaceWindow.CodeReview.CodeReviewState;
using OpenedCodeReviewWindows = PlasticGui.WorkspaceWindow.CodeReview.OpenedCodeReviewWindows;

namespace PlasticGui.Tests
{
    public class LegacyCodeReviewWindowTests : RepositoryTest
    {
        [Fact]
        public void BranchReviewWindowKeepsConversationCommentsRepliesAndMyStatus()
        {
            // The review targets this new child of the main branch by id and object type, which
            // makes it a branch review.
            BranchInfo task = Plastic.API.CreateChildBranch(
                mRepSpec, Plastic.API.GetMainBranch(mRepSpec), "task", string.Empty);
            ReviewInfo review = new ReviewInfo();
            review.Title = "Task";
            review.TargetId = task.Id;
            review.TargetType = ObjectType.Branch;
            review = Plastic.API.CreateReview(mRepSpec, review);
            SEID me = Plastic.API.GetCurrentUser(mRepSpec.Server).User;
            Plastic.API.AddReviewer(mRepSpec, review.Id, me);

            CallRecorder window;
            CodeReviewOperations operations = new CodeReviewOperations(
                GuiHelpEvents.InitFromFile(Path.Combine(mTempFolder, "guihelp")),
                CallRecorder.Create<CodeReviewOperations.ICodeReviewWindow>(out window),
                Fake<IPreviewGeneratorFactory>.Create(), Fake<PlasticGui.Diff.IGetDifferences>.Create(),
                Fake<IProgressControls>.Create(), mGuiMessage);
            operations.Initialize(mRepSpec, task, review.Id, review.Owner, Fake<ShowHelp.IHelpPanel>.Create(),
                new CodeReviewState(), Fake<OpenedCodeReviewWindows.IRefreshableCodeReviewWindow>.Create(),
                Fake<IRefreshableView>.Create());
            // LoadReview runs after Initialize, which supplies the repository, branch, review id
            // and owner it works on.
            operations.LoadReview();
            IConversationCommentOperations conversation = operations;

            conversation.AddComment("Why this name?", Fake<IProgressControls>.Create(), () => { });
            // Single() also checks that adding the comment produced exactly one conversation
            // comment.
            CodeReviewCommentInfo question = Comments(review).Single();
            conversation.AddReplyComment("It is short", question, Fake<IProgressControls>.Create(), () => { });
            // The text is changed on the fetched object and Edit sends that same object back,
            // which is why the read-back shows the new wording.
            question.Comment = "Why this long name?";
            conversation.Edit(question, Fake<IProgressControls>.Create());
            ((IStatusPanelOperations)operations).UpdateCurrentReviewerStatus(CodeReviewStatus.Reviewed, null);

            Assert.Equal(new[] { "Why this long name?", "It is short" },
                Comments(review).Select(comment => comment.Comment).ToArray());
            // Last() takes the latest status pushed to the window, which must be the one set just
            // above.
            Assert.Equal(CodeReviewStatus.Reviewed, window.CallsTo("SetCurrentReviewerStatus").Last()[0]);

            // Comments lists the question before the reply, so Last() picks the reply for
            // deletion.
            conversation.Delete(Comments(review).Last());

            Assert.Equal(new[] { "Why this long name?" }, Comments(review).Select(comment => comment.Comment).ToArray());
            // Exactly one question went through the recorded GUI message over the whole test.
            Assert.Single(mGuiMessage.Questions);
        }

        /// <summary>
        /// Status-change entries are filtered out so the assertions compare only conversation
        /// comments.
        /// </summary>
        CodeReviewCommentInfo[] Comments(ReviewInfo review)
        {
            return Plastic.API.GetReviewComments(mRepSpec, review.Id).Cast<CodeReviewCommentInfo>()
                .Where(comment => comment.Type != CodeReviewCommentType.StatusChange).ToArray();
        }
    }
}
