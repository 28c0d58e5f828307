/*
 * Drives the merge request and code review logic of the GUI library through a fresh PlasticAPI and
 * an in-memory repository server. UI interfaces are replaced by CallRecorder objects that log each
 * call and reply from a per-method Answers table. The constructor points PLASTIC_CONFIG_FOLDER at
 * a unique temp folder, installs a new Plastic.API, and creates a game repository on a uniquely
 * named server with a task001 child of main; Dispose undoes all three. Most tests create a merge
 * request with CreateMergeRequestReview, add comments or reviewers through the API, then check the
 * stored data or the calls recorded on the fakes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.Common;
using Codice.Client.BaseCommands.Differences;
using Codice.CM.Common;
using IHeaderPanelOperations = PlasticGui.WorkspaceWindow.CodeReview.IHeaderPanelOperations;
using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;
using Codice.Client.Commands;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.MergeRequest;
using PlasticGui.WorkspaceWindow.MergeRequest.Conversation;
using PlasticGui.WorkspaceWindow.MergeRequest.Header;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary;
using Codice.CM.Server;
using Codice.CM.Client.Differences.CodeReview;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class MergeRequestTests : IDisposable
    {
        public MergeRequestTests()
        {
            // A GUID per instance keeps the temp folders of different tests apart.
            mTempFolder = Path.Combine(Path.GetTempPath(), "mergerequest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();
            // The server name also carries a new GUID, so repositories made by other tests on the
            // shared repository server cannot collide with this game repository.
            mRepSpec = Plastic.API.CreateRepository(
                "server-" + Guid.NewGuid().ToString("N") + ":8087", "game").GetRepSpec();
            mMain = Plastic.API.GetMainBranch(mRepSpec);
            mTask = Plastic.API.CreateChildBranch(mRepSpec, mMain, "task001", "first task");
        }

        public void Dispose()
        {
            // Plastic.API is static, so it is cleared to keep later tests from seeing this
            // instance.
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
            // The empty reviewer id is expected to fail while bob succeeds, which produces the
            // partial-failure warning checked below.
            data.Reviewers.Add(new SEID(string.Empty));

            CallRecorder window, progress, launcher;
            CreateMergeRequest.Run(
                null, mRepSpec, data,
                CallRecorder.Create<IWorkspaceWindow>(out window),
                CallRecorder.Create<IProgressControls>(out progress),
                CallRecorder.Create<ILaunchCodeReviewWindow>(out launcher));

            // The third argument of Show is the created review. It is reloaded through the API to
            // check what was actually stored.
            ReviewInfo shown = (ReviewInfo)Assert.Single(launcher.CallsTo("Show"))[2];
            ReviewInfo stored = Plastic.API.GetReview(mRepSpec, shown.Id);
            Assert.Equal("Task 001", stored.Title);
            Assert.Equal(MergeRequestStatus.Open, stored.MergeRequestStatus);
            Assert.Equal(mMain.Id, stored.MergeDestinationBranchId);

            // Only bob is stored; the empty reviewer was refused.
            Assert.Equal("bob", Assert.Single(Plastic.API.GetReviewers(mRepSpec, shown.Id)).Reviewer.Data);

            List<string> comments = new List<string>();
            foreach (CodeReviewCommentInfo comment in Plastic.API.GetReviewComments(mRepSpec, shown.Id))
                comments.Add(comment.Comment);
            // Creation adds timeline comments in order: the description first, then one request
            // comment per reviewer that was added.
            Assert.Equal(new[] {
                TimelineCommentSpec.BuildDescriptionComment("Adds the first task"),
                TimelineCommentSpec.BuildRequestedReviewFromComment("bob") }, comments);

            string warning = (string)Assert.Single(progress.CallsTo("ShowWarning"))[0];
            // The warning is built from the localized partial-failure text with the failed
            // reviewer, here the empty string.
            Assert.Contains(PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeRequestPartialFailureReviewer, string.Empty), warning);
            Assert.Equal(3, window.CallsTo("RefreshView").Count);
        }

        [Fact]
        public void AMergeRequestThatTheServerRefusesIsReportedAndNoWindowOpens()
        {
            MergeRequestCreationData data = new MergeRequestCreationData();
            data.SourceBranch = mTask;
            data.DestinationBranch = mMain;
            data.Title = "Task 001";
            // Removing the repository first makes the server refuse the creation.
            Plastic.API.RemoveRepository(Plastic.API.GetRepositoryInfo(mRepSpec));

            CallRecorder progress, launcher, guiMessage;
            // GuiMessage is set globally, so errors raised inside Run reach this recorder.
            GuiMessage.Initialize(CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage));
            CreateMergeRequest.Run(
                null, mRepSpec, data,
                CallRecorder.Create<IWorkspaceWindow>(out _),
                CallRecorder.Create<IProgressControls>(out progress),
                CallRecorder.Create<ILaunchCodeReviewWindow>(out launcher));

            // On failure, progress is hidden once, the error names the repository, and the
            // launcher receives no call at all.
            Assert.Single(progress.CallsTo("HideProgress"));
            Assert.Contains("game", (string)Assert.Single(guiMessage.CallsTo("ShowError"))[0]);
            Assert.Empty(launcher.Calls);
        }

        [Fact]
        public void ReviewOfABranchIsAssignedToTheUserWhenSomeoneElseOwnsIt()
        {
            // An owner other than the current user makes the review get assigned to the current
            // user.
            mTask.Owner = "alice";

            ReviewInfo review = BuildReviewInfo.FromBranch(mTask, mRepSpec.Server);

            Assert.Equal(ObjectType.Branch, review.TargetType);
            Assert.Equal(mTask.Id, review.TargetId);
            Assert.Equal(Environment.UserName, review.Assignee.Data);
            // The title begins with the localized branch-review text built from the full branch
            // name.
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
            // The text the panel hands back whenever the operations read the description.
            descriptionPanel.Answers["GetDescription"] = "Adds the first task";
            // With no description stored, Initialize shows the no-description panel.
            // AddDescription and UpdateDescription then save the text and show it once in the
            // description panel.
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
            // A positive answer to the unsaved-title prompt means save, so the renamed title is
            // written and the header reloads the review once.
            guiMessage.Answers["ShowYesNoCancelQuestion"] = GuiMessage.GuiMessageResponseButton.Positive;
            title.SetTitleDirty();
            title.HandleUnsavedTitle(out bool cancel);

            // Adding bob after creation adds a requested-review comment to the timeline.
            Plastic.API.AddReviewer(mRepSpec, review.Id, new SEID("bob"));

            CallRecorder differences;
            // Builds the conversation from the stored timeline: description, title rename and
            // reviewer request, all made today, hence three today comments.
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
            // Rename data gives the old title first and the new title second.
            Assert.True(renamed.TryGetRenamedTitleData(out string oldTitle, out string newTitle));
            Assert.Equal(new[] { "Task 001", "Task 001 renamed" }, new[] { oldTitle, newTitle });
            ConversationComment requested = conversation.Single(
                comment => comment.CommentType == ConversationComment.Type.RequestedReviewFrom);
            Assert.Equal("bob", Assert.Single(requested.RequestedFrom).Name);
        }

        [Fact]
        public void ACommentOnAFileOfTheReviewedBranchShowsItsPathInTheConversation()
        {
            // A checkin on task, based on the tree of changeset 0, adds a.txt so the branch has a
            // file to comment on.
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, "game");
            ChangesetInfo changeset = repository.Checkin(mTask, "add", Environment.UserName,
                new Dictionary<string, RevisionInfo>(repository.GetTree(0).GetRevisionsByPath()),
                new Dictionary<string, byte[]> { { "/a.txt", new byte[] { 65 } } });
            ReviewInfo review = CreateMergeRequestReview();
            CreateLineComment(review.Id, repository.GetTree(changeset.ChangesetId).GetRevision("/a.txt").Id,
                1, CodeReviewCommentType.Comment, "Nice");

            // A real GetDifferences loaded for the task branch lets the conversation map the
            // comment's revision id back to /a.txt.
            IGetDifferences differences = new GetDifferences();
            differences.ForBranch(mRepSpec, mTask);
            ConversationComment comment = Assert.Single(BuildConversationComments.FromList(
                mRepSpec, mTask, Plastic.API.GetReviewComments(mRepSpec, review.Id), differences));

            Assert.Equal("/a.txt", comment.ItemPath);
        }

        [Fact]
        public void CommentsAreClassifiedByDayFromTheDayItIsNow()
        {
            CodeReviewCommentInfo info = new CodeReviewCommentInfo();
            // The comment is one minute before midnight. Each case below moves the clock relative
            // to it.
            info.LocalTimeStamp = new DateTime(2026, 3, 10, 23, 59, 0);
            List<ConversationComment> comments = new List<ConversationComment> {
                new ConversationComment(info, ConversationComment.Type.Comment, null) };

            try
            {
                // Two minutes later, but on the next calendar day, so the comment counts as
                // yesterday even though it is minutes old.
                CommentClassifier.DateTimeForTesting = new DateTime(2026, 3, 11, 0, 1, 0);
                Assert.Single(CommentClassifier.GetYesterdayComments(comments));
                Assert.Empty(CommentClassifier.GetTodayComments(comments));

                // Seven days after the comment's day still counts as last week. One more day,
                // below, moves it to more than a week ago.
                CommentClassifier.DateTimeForTesting = new DateTime(2026, 3, 17);
                Assert.Single(CommentClassifier.GetLastWeekComments(comments));

                CommentClassifier.DateTimeForTesting = new DateTime(2026, 3, 18);
                Assert.Empty(CommentClassifier.GetLastWeekComments(comments));
                Assert.Single(CommentClassifier.GetMoreThanAWeekAgoComments(comments));
            }
            finally
            {
                // DateTimeForTesting is static, so resetting it in finally keeps other tests on
                // the real clock even if an assert fails.
                CommentClassifier.DateTimeForTesting = null;
            }
        }

        [Fact]
        public void SiblingRepliesShareOneIndentUnderTheirComment()
        {
            List<CodeReviewCommentInfo> comments = new List<CodeReviewCommentInfo>();
            for (int id = 1; id <= 3; id++)
            {
                CodeReviewCommentInfo comment = new CodeReviewCommentInfo();
                comment.Id = id;
                // Comment 1 is top level (parent 0); comments 2 and 3 both reply to 1, one minute
                // apart.
                comment.ParentCommentId = id == 1 ? 0 : 1;
                comment.UtcTimeStamp = new DateTime(2026, 3, 10, 10, id, 0);
                comments.Add(comment);
            }

            // Siblings share indent 1 instead of nesting deeper, and the merge request and code
            // review indentation builders must agree.
            Assert.Equal(new[] { 0, 1, 1 },
                CodeReviewCommentsIndentation.Build(comments).ConvertAll(c => c.Indent));
            Assert.Equal(new[] { 0, 1, 1 },
                PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments.CodeReviewCommentsIndentation
                    .Build(comments).ConvertAll(c => c.Indent));
        }

        [Fact]
        public void AReviewerDiscardsAPendingChangeRequestOnItsLine()
        {
            ReviewInfo review = CreateMergeRequestReview();
            SEID owner = new SEID(Environment.UserName);

            CodeReviewCommentInfo change = NewCodeReviewComment.Create(review.Id, 7, 3, 12, owner)[0].Comment;
            change.Type = CodeReviewCommentType.RequestChange;
            change.Comment = "Rename Count";
            // CreateComment returns the stored id, which is used below as the parent of the
            // discard reply.
            long changeId = Plastic.API.CreateComment(mRepSpec, review.Id, change);

            LineIndexedCodeReviewComments comments = LoadLineComments(review.Id);
            CodeReviewCommentIndented stored = Assert.Single(comments.GetIndentedComments(12));

            CallRecorder commentView, operations;
            // The viewing user is bob, while the comment belongs to the current user, so this is a
            // reviewer acting on someone else's change request.
            CommentViewOperations view = new CommentViewOperations(
                CallRecorder.Create<CommentViewOperations.ICommentsView>(out _),
                CallRecorder.Create<CommentViewOperations.ICommentView>(out commentView),
                CallRecorder.Create<IReviewCommentOperations>(out operations),
                CallRecorder.Create<ChangeCommentTypePanelLogic.IChangeCodeReviewIconType>(out _),
                null, null, stored, false, false, new SEID("bob"), mRepSpec.Server);
            view.DiscardButtonClick();

            Assert.True((bool)Assert.Single(commentView.CallsTo("UpdateButtons"))[2]);
            Assert.Equal(Environment.UserName, Assert.Single(commentView.CallsTo("SetOwner"))[0]);
            Assert.Equal(new object[] { changeId, CodeReviewCommentType.Discarded, 12 },
                Assert.Single(operations.CallsTo("AddReply")));

            // Reply returns the existing thread plus a new reply at index 1, parented to changeId.
            List<CodeReviewCommentIndented> withReply = NewCodeReviewComment.Reply(
                review.Id, 7, 3, changeId, CodeReviewCommentType.Discarded, 12, new SEID("bob"),
                comments.GetComments(12));
            withReply[1].Comment.Comment = "Not needed";
            Plastic.API.CreateComment(mRepSpec, review.Id, withReply[1].Comment);

            comments = LoadLineComments(review.Id);
            List<CodeReviewCommentIndented> thread = comments.GetIndentedComments(12);
            // The reply's parent is the change request, and the reply keeps the parent's indent
            // rather than nesting.
            Assert.Equal(new long[] { changeId, changeId }, new[] { thread[0].Comment.Id, thread[1].Comment.ParentCommentId });
            Assert.Equal(thread[0].Indent, thread[1].Indent);
            Assert.Equal(new HashSet<long> { changeId, thread[1].Comment.Id }, GetCommentIds.From(thread));
            Assert.True(HasCommentReply.AnyDiscarded(changeId, thread));
            Assert.Equal(
                new[] { CodeReviewIconType.ChangeRequest, CodeReviewIconType.Discard },
                GetCodeReviewIcons.From(comments).GetIcons(12).ConvertAll(icon => icon.IconType));
        }

        [Fact]
        public void CancelInTheSavePromptKeepsTheUnsavedCommentAndNoDiscardsIt()
        {
            CodeReviewCommentIndented comment = NewCodeReviewComment.Create(1, 7, 3, 12, new SEID("bob"))[0];
            comment.Comment.Comment = "Saved text";
            CallRecorder commentView, guiMessage;
            CommentViewOperations view = new CommentViewOperations(
                CallRecorder.Create<CommentViewOperations.ICommentsView>(out _),
                CallRecorder.Create<CommentViewOperations.ICommentView>(out commentView),
                CallRecorder.Create<IReviewCommentOperations>(out _),
                CallRecorder.Create<ChangeCommentTypePanelLogic.IChangeCodeReviewIconType>(out _),
                CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage),
                null, comment, false, false, new SEID("bob"), mRepSpec.Server);
            // Marks the text as edited so that closing raises the save prompt.
            view.SetTextDirty();
            bool cancel;

            // Cancel keeps the edit in place: cancel comes back true and the text is not reset.
            guiMessage.Answers["ShowYesNoCancelQuestion"] = GuiMessage.GuiMessageResponseButton.Cancel;
            view.HandleUnsavedComment(out cancel);
            Assert.True(cancel);
            Assert.Empty(commentView.CallsTo("SetText"));

            // No throws away the edit: the view text goes back to the saved value and closing goes
            // on.
            guiMessage.Answers["ShowYesNoCancelQuestion"] = GuiMessage.GuiMessageResponseButton.No;
            view.HandleUnsavedComment(out cancel);
            Assert.False(cancel);
            Assert.Equal("Saved text", Assert.Single(commentView.CallsTo("SetText"))[0]);
        }

        [Fact]
        public void ChangingTheTypeOfANewCommentChangesTheIconOfItsLineButNotOfAReply()
        {
            CallRecorder icons, selector;
            ChangeCommentTypePanelLogic logic = new ChangeCommentTypePanelLogic(
                CallRecorder.Create<ChangeCommentTypePanelLogic.IChangeCodeReviewIconType>(out icons),
                CallRecorder.Create<ChangeCommentTypePanelLogic.ICommentTypeSelector>(out selector));

            CodeReviewCommentInfo comment = NewCodeReviewComment.Create(1, 7, 3, 12, new SEID("bob"))[0].Comment;
            logic.SetData(comment);
            logic.CommentTypeSelected(CodeReviewCommentType.Question);

            // Giving the comment id 40 lets a reply be built under it. Changing the reply's type
            // notifies the selector but records no second icon Change.
            comment.Id = 40;
            logic.SetData(NewCodeReviewComment.CreateNewReplyComment("Why?", comment));
            logic.CommentTypeSelected(CodeReviewCommentType.RequestChange);

            Assert.Equal(new object[] { 12, CodeReviewIconType.Question }, Assert.Single(icons.CallsTo("Change")));
            // The selector hears about both type changes, and the logic keeps the last one chosen.
            Assert.Equal(2, selector.CallsTo("CommentTypeChanged").Count);
            Assert.Equal(CodeReviewCommentType.RequestChange, logic.GetCommentType());
        }

        [Fact]
        public void AMergeRequestLinkOpensTheReviewWhoseSummaryCountsThePendingChanges()
        {
            ReviewInfo review = CreateMergeRequestReview();
            SEID me = new SEID(Environment.UserName);
            // The root revision of changeset 0 is used as the commented revision for all three
            // line comments.
            long revisionId = RepositoryServer.Get().GetRepository(mRepSpec.Server, "game")
                .GetTree(0).GetRevision("/").Id;

            CreateLineComment(review.Id, revisionId, 3, CodeReviewCommentType.RequestChange, "Rename Count");
            long question = CreateLineComment(review.Id, revisionId, 5, CodeReviewCommentType.Question, "Why?");
            CreateLineComment(review.Id, revisionId, 8, CodeReviewCommentType.Comment, "Nice");
            CodeReviewCommentInfo answer = Plastic.API.GetReviewComment(mRepSpec, review.Id, question);
            // Replying to the question leaves no pending question for the current user, while the
            // change request stays pending, giving 1 and 0 below.
            Plastic.API.CreateComment(mRepSpec, review.Id, NewCodeReviewComment.CreateNewReplyComment("Speed", answer));

            // The link carries the server, the repository name, the review id and the
            // reviewchanges tab. Parsing it loads the review and selects that tab.
            string link = string.Format(
                "plastic://{0}/repos/game/merge-requests/{1}/reviewchanges", mRepSpec.Server, review.Id);
            Assert.True(PlasticGui.WorkspaceWindow.MergeRequest.IsCodeReviewPlasticLink.ForId(link));

            LaunchCodeReviewParameters.WindowParameters parameters = LaunchCodeReviewParameters.FromPlasticLink(link);
            Assert.Equal("Task 001", parameters.ReviewInfo.Title);
            Assert.Equal(LaunchCodeReviewParameters.ReviewTab.ReviewChanges, parameters.ReviewTab);

            CommentSummaryData summary = BuildCommentSummaryData.From(
                parameters.RepSpec, Plastic.API.GetReviewComments(parameters.RepSpec, review.Id));
            Assert.Equal(new[] { 1, 1, 1 }, new[] { summary.Comments.Count, summary.Changes.Count, summary.Questions.Count });
            Assert.Equal(1, summary.GetNumOfPendingChanges(me));
            Assert.Equal(0, summary.GetNumOfPendingQuestions(me));
            StatusWarningOperations warning = new StatusWarningOperations();
            warning.SetData(summary.GetNumOfPendingChanges(me), summary.GetNumOfPendingQuestions(me));
            // One pending change makes the warning show in Review status, using the singular
            // message.
            Assert.True(warning.ShouldShowWarning(CodeReviewStatus.Review));
            Assert.StartsWith(PlasticLocalization.GetString(
                PlasticLocalization.Name.UpdateStatusPendingChangesSingular), warning.GetWarningMessage());

            // The same link with an id that has no review throws CmException.
            Assert.Throws<CmException>(() => LaunchCodeReviewParameters.FromPlasticLink(
                link.Replace("/" + review.Id + "/", "/" + (review.Id + 1000) + "/")));
        }

        [Fact]
        public void NavigatingToACommentSelectsItsRevisionFirstAndThenTheCommentedLine()
        {
            RepId repId = new RepId(1);
            DiffViewEntry entry = new DiffViewEntry();
            entry.Type = EnumCodeReviewEntryType.Changed;
            entry.Right = new CodeReviewData();
            entry.Right.Revision = new RevisionInfo();
            entry.Right.Revision.Id = 9;

            CallRecorder window, branchPanel, itemsTree, diffViewLogic;
            CodeReviewState state = new CodeReviewState();
            INavigate navigate = new Navigate(
                CallRecorder.Create<Navigate.ICodeReviewWindow>(out window),
                CallRecorder.Create<Navigate.IReviewBranchPanel>(out branchPanel),
                CallRecorder.Create<Navigate.IItemsTree>(out itemsTree),
                CallRecorder.Create<Navigate.IDiffNewerRevisionsInBranchPanel>(out _),
                CallRecorder.Create<Navigate.IDiffViewLogic>(out diffViewLogic),
                true, state, null);
            // The entire-branch tab is selected and the revision is found, so the first call
            // selects the entry for revision 9.
            branchPanel.Answers["IsEntireBranchTabSelected"] = true;
            itemsTree.Answers["RevisionExists"] = true;
            itemsTree.Answers["GetDiffEntryFromDescriptor"] = entry;

            navigate.ToComment(repId, 5, 9, -1, 77, 12);
            Assert.Same(entry, Assert.Single(diffViewLogic.CallsTo("SelectDiffViewEntry"))[0]);
            Assert.Equal(new long[] { 12, 77 }, new[] { state.CommentLineToSelect, state.CommentIdToSelect });

            // Once state marks revision 9 as current, the same call goes straight to the commented
            // line in the text box.
            state.CurrentRevisionId = 9;
            navigate.ToComment(repId, 5, 9, -1, 77, 12);
            Assert.Equal(new object[] { entry, 12, 77L }, Assert.Single(window.CallsTo("SelectCommentOnTextBoxAtLine")));

            // A changeset of 4 switches to the changeset-by-changeset tab on changeset 4 and
            // stores comment 78 for later selection.
            navigate.ToComment(repId, 5, 9, 4, 78, 13);
            Assert.Equal(4L, Assert.Single(branchPanel.CallsTo("ShowChangesetByChangesetTab"))[0]);
            Assert.Equal(78, state.CommentIdToSelect);

            navigate.ToAppliedChangeset(repId, 6);
            Assert.Equal(6L, branchPanel.CallsTo("ShowChangesetByChangesetTab").Last()[0]);
        }

        [Fact]
        public void ACommentOnAnOlderRevisionIsShownOnThatRevisionOfItsBranch()
        {
            // The root of changeset 0 plays the older commented revision, while the current
            // entry's right side is a different revision.
            RevisionInfo commented = RepositoryServer.Get().GetRepository(mRepSpec.Server, "game")
                .GetTree(0).GetRevision("/");

            DiffViewEntry current = new DiffViewEntry();
            current.RepSpec = mRepSpec;
            current.Path = "/";
            current.Type = EnumCodeReviewEntryType.Changed;
            current.Left = new CodeReviewData();
            current.Right = new CodeReviewData();
            current.Right.Revision = new RevisionInfo();

            CallRecorder panel, viewRevision;
            DiffNewerRevisionsInBranchPanelOperations operations = new DiffNewerRevisionsInBranchPanelOperations(
                new BranchResolver(),
                CallRecorder.Create<DiffNewerRevisionsInBranchPanelOperations.IViewRevision>(out viewRevision),
                CallRecorder.Create<DiffNewerRevisionsInBranchPanelOperations.IPanel>(out panel));

            operations.SetNavigation(current, commented.RepId, commented.Id, 77, 12);
            // One call both shows the commented revision with its comments and diffs that revision
            // against the current head.
            operations.ViewDiffWithHead();

            object[] shown = Assert.Single(viewRevision.CallsTo("ViewRevisionWithComments"));
            DiffViewEntry commentedEntry = (DiffViewEntry)shown[0];
            // The commented entry's spec takes the branch#changeset form, here /main#0.
            Assert.Equal("/main#0", commentedEntry.Right.RevSpec);
            Assert.Same(commented, commentedEntry.Right.Revision);
            Assert.Equal(new object[] { 12, 77L }, new[] { shown[1], shown[2] });

            DiffViewEntry headEntry = (DiffViewEntry)Assert.Single(viewRevision.CallsTo("DiffWithHead"))[0];
            // The head diff keeps the current right side and puts the commented revision on the
            // left.
            Assert.Same(current.Right, headEntry.Right);
            Assert.Same(commented, headEntry.Left.Revision);
            Assert.Single(panel.CallsTo("SelectViewRevisionWithCommentsButton"));
        }

        [Fact]
        public void AMergeRequestIsHealthyOnceItsReviewersApproveItAndNotOnceClosed()
        {
            ReviewInfo review = CreateMergeRequestReview();
            Plastic.API.AddReviewer(mRepSpec, review.Id, new SEID("bob"));
            Plastic.API.AddReviewer(mRepSpec, review.Id, new SEID("carol"));

            // Reviewers that have not answered yet leave health at None.
            Assert.Equal(MergeRequestHealth.Status.None, MergeRequestHealth.Calculate(Plastic.API.GetReview(mRepSpec, review.Id)));

            Plastic.API.UpdateReviewer(mRepSpec, review.Id, new SEID("bob"), CodeReviewStatus.Approved, "ok");
            Plastic.API.UpdateReviewer(mRepSpec, review.Id, new SEID("carol"), CodeReviewStatus.Approved, "ok");
            Assert.Equal(MergeRequestHealth.Status.Healthy, MergeRequestHealth.Calculate(Plastic.API.GetReview(mRepSpec, review.Id)));

            Plastic.API.UpdateReviewer(mRepSpec, review.Id, new SEID("carol"), CodeReviewStatus.Rejected, "no");
            // One rejection makes the request Unhealthy even though the other reviewer approved.
            Assert.Equal(MergeRequestHealth.Status.Unhealthy, MergeRequestHealth.Calculate(Plastic.API.GetReview(mRepSpec, review.Id)));

            Plastic.API.EditMergeRequestStatus(mRepSpec, review.Id, MergeRequestStatus.Closed, -1);
            // Once closed, health goes back to None whatever the reviewers said.
            Assert.Equal(MergeRequestHealth.Status.None, MergeRequestHealth.Calculate(Plastic.API.GetReview(mRepSpec, review.Id)));
            Assert.True(TimelineCommentSpec.IsMergeRequestStatusOpenToClosed(
                ((CodeReviewCommentInfo)Plastic.API.GetReviewComments(mRepSpec, review.Id)[2]).Comment));
        }

        [Fact]
        public void LoaderKeepsTheMergeRequestsOfABranchUntilCleaned()
        {
            ReviewInfo review = CreateMergeRequestReview();
            AsyncMergeRequestLoader loader = new AsyncMergeRequestLoader(mRepSpec);
            using (System.Threading.ManualResetEventSlim loaded = new System.Threading.ManualResetEventSlim())
            {
                // Success and failure both set the same event so the wait ends either way; the
                // null error message then tells which one fired.
                loader.MergeRequestsLoaded += loaded.Set;
                loader.MergeRequestsLoadFailed += loaded.Set;
                loader.RequestMergeRequestsForBranch(mTask.Id);
                // Waits at most ten seconds for the background load.
                Assert.True(loaded.Wait(10000));
                Assert.Null(loader.LoadErrorMessage);
            }

            MergeRequestData data = Assert.Single(loader.GetMergeRequests(mTask.Id));
            Assert.Equal(review.Id, data.Info.Id);
            Assert.Equal("/main", data.DestinationBranchName);
            Assert.Equal(MergeRequestStatus.Open, loader.GetMergeRequestStatusForBranch(mTask.Id));
            Assert.Equal(0, loader.GetAdditionalMergeRequestsCount(mTask.Id));

            // Clean drops the cached requests, so the branch no longer counts as loaded.
            loader.Clean();
            Assert.False(loader.IsLoaded(mTask.Id));
        }

        /// <summary>
        /// Builds a comment by the current user on one line of a revision, sets its type and text,
        /// stores it, and returns the id the server assigned.
        /// </summary>
        long CreateLineComment(long reviewId, long revisionId, int line, CodeReviewCommentType type, string text)
        {
            CodeReviewCommentInfo comment = NewCodeReviewComment.Create(
                reviewId, revisionId, -1, line, new SEID(Environment.UserName))[0].Comment;
            comment.Type = type;
            comment.Comment = text;
            return Plastic.API.CreateComment(mRepSpec, reviewId, comment);
        }

        /// <summary>
        /// Reloads every stored comment of the review into a line index, so callers see server
        /// state rather than their local objects.
        /// </summary>
        LineIndexedCodeReviewComments LoadLineComments(long reviewId)
        {
            LineIndexedCodeReviewComments result = new LineIndexedCodeReviewComments();
            foreach (CodeReviewCommentInfo comment in Plastic.API.GetReviewComments(mRepSpec, reviewId))
                result.Add(comment);
            return result;
        }

        /// <summary>
        /// A merge request from task001 into main with only a title, stored straight through the
        /// API, so it starts with no description or reviewer timeline comments.
        /// </summary>
        ReviewInfo CreateMergeRequestReview()
        {
            MergeRequestCreationData data = new MergeRequestCreationData();
            data.SourceBranch = mTask;
            data.DestinationBranch = mMain;
            data.Title = "Task 001";
            return Plastic.API.CreateReview(mRepSpec, BuildReviewInfo.ForMergeRequest(data));
        }

        /// <summary>
        /// Unique per instance; Dispose deletes it recursively along with the config folder inside
        /// it.
        /// </summary>
        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly BranchInfo mMain;
        readonly BranchInfo mTask;
    }
}
