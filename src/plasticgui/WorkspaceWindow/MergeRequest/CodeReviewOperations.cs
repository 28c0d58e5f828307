/*
 * Drives a code review or merge request window: it loads the review, its reviewers, subscription
 * and merge data, and its comments from the server, then pushes the results into the window
 * through IMergeRequestWindow. Server calls run inside thread waiters whose first delegate does
 * the remote work and whose second delegate either displays waiter.Exception or updates the
 * window. Most writes end by reloading the review or the comments. Loaded comments are kept in
 * three forms: a summary, a per-revision line index and a conversation list. Background loads
 * replace these under mLock, and UI handlers read them back. The constructor and then Initialize
 * must run before any other call, and CodeReviewState carries the current revision, line and
 * pending selection between the diff view and the comment panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Client.Differences.CodeReview;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Tree;

using PlasticGui.Diff;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.MergeRequest.Conversation;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;
using static PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments.CommentViewOperations;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.Security;

using GuiCommentsAnalysisData = PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary.CommentSummaryData;
using GuiCommentsByRev = System.Collections.Generic.Dictionary<long,PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments.LineIndexedCodeReviewComments>;
using GuiConversationComment = PlasticGui.WorkspaceWindow.MergeRequest.Conversation.ConversationComment;
using GuiGetDifferences = PlasticGui.Diff.IGetDifferences;
using GuiReviewer = PlasticGui.WorkspaceWindow.MergeRequest.Conversation.Reviewer;
using IEmailSubscriptionStatusOperations = PlasticGui.WorkspaceWindow.CodeReview.IEmailSubscriptionStatusOperations;
using IHeaderPanelOperations = PlasticGui.WorkspaceWindow.CodeReview.IHeaderPanelOperations;
using IReviewChangesPanelOperations = PlasticGui.WorkspaceWindow.CodeReview.IReviewChangesPanelOperations;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    /// <summary>
    /// One instance backs every panel of the window: each implemented interface is the callback
    /// surface of one panel, and all of them share the same loaded review state and comment caches.
    /// </summary>
    public class CodeReviewOperations :
        IHeaderPanelOperations,
        ICodeReviewIconsBarListener,
        IReviewCommentOperations,
        IReviewersPanelOperations,
        IEmailSubscriptionStatusOperations,
        IStatusPanelOperations,
        IReviewChangesPanelOperations,
        IUpdateReviewCommentsOperations,
        IConversationDetailsPanelOperations,
        ICompletedMergeRequestStatusPanelOperations
    {
        /// <summary>
        /// Drawing callbacks used by the operations; in this class they are called from panel
        /// handlers or from after-operation delegates, never from inside a thread operation
        /// delegate.
        /// </summary>
        public interface IMergeRequestWindow
        {
            void ShowNoComments();
            void ShowNoCommentsForFile();
            void ShowNoCommentsToShow();
            /// <summary>
            /// reason is the localized text built by GetNoReviewCommentsSupportedReasonString for
            /// the entry.
            /// </summary>
            void ShowNoCommentsSupported(string reason);
            /// <summary>
            /// commentId is -1 for a comment that has not been saved yet, as NewCommentClicked
            /// passes it.
            /// </summary>
            void ShowLineComments(
                int line,
                long commentId,
                List<CodeReviewCommentIndented> comments,
                SEID currentSEID);
            void UpdateCurrentLineComments(
                List<CodeReviewCommentIndented> comments);
            void ShowIcons(LineIndexedCodeReviewIcons icons);
            void SetIconAsSelected(int line);
            void SelectComment(int line, long commentId);
            void CleanIcons();
            void ShowCommentSummary(GuiCommentsAnalysisData data);
            void SetPendingComments(
                int numOfOwnPendingChanges,
                int numOfOwnPendingQuestions);
            void ShowConversation(
                List<GuiConversationComment> comments,
                ResolvedUser currentUser);
            /// <summary>
            /// The cancel result is forwarded unchanged by BeforeSelectedCommentChanged to the
            /// icons bar.
            /// </summary>
            void HandleUnsavedComment(out bool cancel);
            void ShowIconsBar();
            void HideIconsBar();
            void SelectCommentOnTextBoxAtLine(
                DiffViewEntry entry,
                int line,
                long commentId);
            /// <summary>
            /// currentReviewerStatus is null when the current user is neither a reviewer nor a
            /// member of a reviewer group, and Unknown for a member reached only through a group;
            /// see GetCurrentReviewerStatus.
            /// </summary>
            void SetReviewInfo(
                int reviewStatusId,
                CodeReviewStatus? currentReviewerStatus,
                List<GuiReviewer> reviewers,
                bool isReviewRequired);
            void SetMergeInfo(
                bool isMergeRequest,
                MergeRequestStatus status,
                BranchInfo reviewedBranch,
                BranchInfo baseBranch,
                bool hasConflicts,
                bool isCurrentUserAdmin,
                bool isBranchHidden);
            void SetEmailSubscriptionStatusPanelVisibility(bool isVisible);
            void SetSubscriptionStatus(SubscriptionStatus status);
            void DisableSubscriptionButton();
            void EnableSubscriptionButton();
            /// <summary>
            /// destinationBranches holds the reviewed branch's ancestors, with the base branch put
            /// first when it was not already among them; isDestinationEditable is false once the
            /// merge request is Completed or Closed.
            /// </summary>
            void SetSubtitle(
                string leadingText,
                long sourceBranchId,
                List<BranchInfo> destinationBranches,
                long selectedDestinationBranchId,
                bool isDestinationEditable);
            void RedrawConversationCommentItemPaths();
            /// <summary>
            /// AddReviewer treats both a null return and a result whose Result is false as no
            /// selection.
            /// </summary>
            UserGroupData AskForUser(RepositorySpec repSpec);
            void SetAllAvailableUsers(SecurityMember[] users);
        }

        /// <summary>
        /// Stores the collaborators that live as long as the window; review-specific data arrives
        /// later through Initialize.
        /// </summary>
        public CodeReviewOperations(
            GuiHelpEvents events,
            IMergeRequestWindow window,
            IPreviewGeneratorFactory previewGeneratorFactory,
            GuiGetDifferences getDifferences,
            IProgressControls progressControls,
            IProgressControls overlayProgressControls,
            IGuiMessage guiMessage)
        {
            mEvents = events;
            mWindow = window;
            mPreviewGeneratorFactory = previewGeneratorFactory;
            mGetDifferences = getDifferences;
            mProgressControls = progressControls;
            mOverlayProgressControls = overlayProgressControls;
            mGuiMessage = guiMessage;
        }

        /// <summary>
        /// Must run before LoadReview or any panel callback, because they all dereference mRepSpec,
        /// mReviewInfo, mCodeReviewState and the refreshers set here.
        /// </summary>
        public void Initialize(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            ReviewInfo reviewInfo,
            BranchResolver brResolver,
            ShowHelp.IHelpPanel helpPanel,
            CodeReviewState codeReviewState,
            OpenedCodeReviewWindows.IRefreshableCodeReviewWindow refreshReviewBranchPanel,
            IRefreshableView codeReviewsViewRefresher,
            IWorkspaceWindow workspaceWindow)
        {
            mRepSpec = repSpec;
            mRepObject = repObject;
            mReviewInfo = reviewInfo;
            mBrResolver = brResolver;
            mHelpPanel = helpPanel;
            mCodeReviewState = codeReviewState;
            mRefreshReviewBranchPanel = refreshReviewBranchPanel;
            mCodeReviewsViewRefresher = codeReviewsViewRefresher;
            mWorkspaceWindow = workspaceWindow;
        }

        public bool IsMergeRequest { get { return mReviewInfo.IsMergeRequest; } }

        /// <summary>
        /// First load: unlike ReloadReview it keeps the ReviewInfo passed to Initialize instead of
        /// fetching it again, and it does not refresh the code reviews view.
        /// </summary>
        public void LoadReview()
        {
            DoLoadReview(true);
        }

        /// <summary>
        /// Resetting the revision to -1 means a later UpdateCommentsForRevision for a real
        /// revision, even the one shown before, passes its same-revision check and redraws.
        /// </summary>
        public void UpdateCommentsForNonSupportedEntry(DiffViewEntry entry)
        {
            mCodeReviewState.CurrentRevisionId = -1;

            // A non-null map means comments were already loaded, so the reason can be shown at
            // once; otherwise the load runs first and the reason is shown on its success.
            if (GetCommentsByRevision() != null)
            {
                mWindow.ShowNoCommentsSupported(
                    GetNoReviewCommentsSupportedReasonString(entry));
                return;
            }

            DoLoadComments(() =>
            {
                mWindow.ShowNoCommentsSupported(
                    GetNoReviewCommentsSupportedReasonString(entry));
            });
        }

        /// <summary>
        /// Updates the review branch panel before reloading, so the header's reload refreshes both.
        /// </summary>
        void IHeaderPanelOperations.ReloadReview()
        {
            mRefreshReviewBranchPanel.Update(false);
            ReloadReview();
        }

        void IHeaderPanelOperations.ShowHelpForCodeReview(
            bool bFromHelpButton)
        {
            ShowHelpForCodeReview(bFromHelpButton);
        }

        string IHeaderPanelOperations.GetCodeReviewLink()
        {
            long codeReviewId = mReviewInfo.Id;
            return GetCodeReviewPlasticLink.From(
                mRepSpec, codeReviewId, false, mReviewInfo.IsMergeRequest);
        }

        void IStatusPanelOperations.UpdateCurrentReviewerStatus(
            CodeReviewStatus status,
            string statusChangeComment)
        {
            // After success it reloads the review and refreshes the branch views so the new status
            // shows there too; on failure nothing is reloaded and the window keeps its old
            // reviewer state.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Users reached only through a reviewer group go through UpdateReviewer;
                    // direct reviewers and users outside every reviewer group use
                    // LegacyUpdateReviewer, because IsCurrentUserMemberOfAnyReviewerGroup returns
                    // false for a direct reviewer.
                    if (!mIsCurrentUserMemberOfAnyReviewerGroup)
                    {
                        Plastic.API.LegacyUpdateReviewer(
                            mRepSpec,
                            mReviewInfo.Id,
                            GetCurrentSEID(),
                            status,
                            statusChangeComment);
                        return;
                    }

                    Plastic.API.UpdateReviewer(
                        mRepSpec,
                        mReviewInfo.Id,
                        GetCurrentSEID(),
                        status,
                        statusChangeComment);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    ReloadReview();
                    mWorkspaceWindow?.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow?.RefreshView(ViewType.BranchExplorerView);
                });
        }

        void IReviewersPanelOperations.AddReviewer()
        {
            UserGroupData selected = mWindow.AskForUser(mRepSpec);
            // These checks stop on a null dialog result, on a dialog whose Result is false, and on
            // a user already in mReviewers, so none of these cases sends a usage event or makes a
            // server call.
            if (selected == null)
                return;

            if (!selected.Result)
                return;

            if (ContainsReviewer(selected.User))
                return;

            TrackFeatureUseEvent.For(
                mRepSpec,
                "add reviewer");

            // selected is captured by the thread delegate; the after delegate reloads the whole
            // review, so the new reviewer and its status come from the server and not from local
            // state.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.AddReviewer(
                        mRepSpec,
                        mReviewInfo.Id,
                        selected.User);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    ReloadReview();
                    mWorkspaceWindow?.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow?.RefreshView(ViewType.BranchExplorerView);
                });
        }

        void IReviewersPanelOperations.RemoveReviewer(SEID reviewer)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "remove reviewer");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.RemoveReviewer(
                        mRepSpec,
                        mReviewInfo.Id,
                        reviewer);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Here the reload runs even after the error is displayed, so the reviewer list
                    // is redrawn from the server either way.
                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);

                    ReloadReview();
                    mWorkspaceWindow?.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow?.RefreshView(ViewType.BranchExplorerView);
                });
        }

        /// <summary>
        /// Re-requesting sets the reviewer's status back to Unknown through LegacyUpdateReviewer,
        /// with no status comment.
        /// </summary>
        void IReviewersPanelOperations.ReRequestReview(SEID reviewer)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "re-request review");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.LegacyUpdateReviewer(
                        mRepSpec,
                        mReviewInfo.Id,
                        reviewer,
                        CodeReviewStatus.Unknown,
                        null);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);

                    ReloadReview();
                    mWorkspaceWindow?.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow?.RefreshView(ViewType.BranchExplorerView);
                });
        }

        /// <summary>
        /// The button is disabled for the whole request and re-enabled in the after delegate before
        /// the error check, so it comes back whether the call failed or not.
        /// </summary>
        void IEmailSubscriptionStatusOperations.SubscribeCurrentUser()
        {
            ObjectSubscriptionInfo subscriptionInfo = null;

            mWindow.DisableSubscriptionButton();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // AllFlags subscribes to every notification reason for this review;
                    // mCurrentUser must already be resolved by DoLoadReview, since its User is
                    // read here.
                    subscriptionInfo = Plastic.API.CreateOrUpdateObjectSubscription(
                        mRepSpec,
                        ObjectType.CodeReview,
                        mReviewInfo.Id,
                        ObjectSubscriptionReason.AllFlags,
                        mCurrentUser.User);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mWindow.EnableSubscriptionButton();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWindow.SetSubscriptionStatus(new SubscriptionStatus(true, subscriptionInfo));
                });
        }

        /// <summary>
        /// Mirrors SubscribeCurrentUser but sets the reasons to None through
        /// UpdateObjectSubscription instead of creating or updating a subscription with every flag.
        /// </summary>
        void IEmailSubscriptionStatusOperations.UnsubscribeCurrentUser()
        {
            ObjectSubscriptionInfo subscriptionInfo = null;

            mWindow.DisableSubscriptionButton();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    subscriptionInfo = Plastic.API.UpdateObjectSubscription(
                        mRepSpec,
                        ObjectType.CodeReview,
                        mReviewInfo.Id,
                        ObjectSubscriptionReason.None,
                        mCurrentUser.User);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mWindow.EnableSubscriptionButton();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWindow.SetSubscriptionStatus(new SubscriptionStatus(true, subscriptionInfo));
                });
        }

        void ICodeReviewIconsBarListener.BeforeSelectedCommentChanged(
            out bool cancel)
        {
            mWindow.HandleUnsavedComment(out cancel);
        }

        void ICodeReviewIconsBarListener.CommentSelected(
            int line,
            long commentId)
        {
            // CurrentLine is stored before the lookup, so later edits and deletes can compare
            // against it even when the line has no comments in the cache.
            mCodeReviewState.CurrentLine = line;

            // Returns without drawing when the current revision has no entry in the comment map.
            if (!GetCommentsByRevision().TryGetValue(
                    mCodeReviewState.CurrentRevisionId, out LineIndexedCodeReviewComments comments))
                return;

            List<CodeReviewCommentIndented> commentList =
                comments.GetIndentedComments(line);

            // GetIndentedComments can return null for the line; an empty list is passed instead so
            // the window gets a list in every case.
            mWindow.ShowLineComments(
                line,
                commentId,
                commentList ?? new List<CodeReviewCommentIndented>(),
                GetCurrentSEID());
        }

        void ICodeReviewIconsBarListener.NewCommentClicked(int line)
        {
            mCodeReviewState.CurrentLine = line;

            // Builds an unsaved comment list for the line from the current revision and changeset;
            // it is shown with id -1, which EditComment later turns into a create call and
            // DeleteComment treats as a draft to drop.
            List<CodeReviewCommentIndented> newComment =
                NewCodeReviewComment.Create(
                    mReviewInfo.Id,
                    mCodeReviewState.CurrentRevisionId,
                    mCodeReviewState.CurrentChangesetId,
                    line,
                    GetCurrentSEID());

            mWindow.ShowLineComments(
                line,
                -1,
                newComment,
                GetCurrentSEID());

            // -1 addresses the new unsaved comment, matching the id passed to ShowLineComments
            // above.
            mCommentsView.FocusTextView(-1);

            // Records the click time as a help event, then refreshes the help panel with the
            // current comment summary.
            mEvents.AddGuiEvent("codereview-new-comment", DateTime.Now);
            ShowHelpForCodeReview(false);
        }

        void IConversationDetailsPanelOperations.AddComment(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "add code review conversation comment");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SavingComment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Conversation comments have no revision; creating one and reloading all
                    // comments both run in the thread delegate, so the after delegate only redraws
                    // from the fresh caches.
                    Plastic.API.CreateComment(
                        mRepSpec,
                        mReviewInfo.Id,
                        NewCodeReviewComment.CreateConversationComment(
                            comment));

                    // Reloading on the background thread replaces the three comment caches under
                    // mLock before the after delegate calls UpdateReviewComments.
                    LoadReviewComments(mRepSpec, mRepObject, mReviewInfo.Id);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // onSuccessOperationDelegate runs only when both the create and the reload
                    // succeeded.
                    UpdateReviewComments();
                    mCodeReviewsViewRefresher.Refresh();
                    onSuccessOperationDelegate();
                });
        }

        /// <summary>
        /// Same flow as AddComment, with the new comment built as a reply to parentComment.
        /// </summary>
        void IConversationDetailsPanelOperations.AddReplyComment(
            string comment,
            CodeReviewCommentInfo parentComment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "reply code review comment from conversation");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SavingComment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.CreateComment(
                        mRepSpec,
                        mReviewInfo.Id,
                        NewCodeReviewComment.CreateNewReplyComment(
                            comment,
                            parentComment));

                    LoadReviewComments(mRepSpec, mRepObject, mReviewInfo.Id);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateReviewComments();
                    mCodeReviewsViewRefresher.Refresh();
                    onSuccessOperationDelegate();
                });
        }

        void IConversationDetailsPanelOperations.Edit(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "edit code review comment from conversation");

            // Conversation edits share EditComment with the review-changes panel; only the usage
            // event differs.
            EditComment(comment, progressControls);
        }

        void IConversationDetailsPanelOperations.CloseMergeRequest(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            // Closing, converting to draft, marking open and reopening differ only in target
            // status, event name and progress text; MarkAsOpen and ReopenMergeRequest both target
            // Open.
            ChangeMergeRequestStatus(
                MergeRequestStatus.Closed,
                "mark merge request as closed",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ClosingMergeRequest),
                comment,
                progressControls,
                onSuccessOperationDelegate);
        }

        void IConversationDetailsPanelOperations.ConvertToDraft(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            ChangeMergeRequestStatus(
                MergeRequestStatus.Draft,
                "mark merge request as draft",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ConvertingMergeRequestToDraft),
                comment,
                progressControls,
                onSuccessOperationDelegate);
        }

        void IConversationDetailsPanelOperations.MarkAsOpen(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            ChangeMergeRequestStatus(
                MergeRequestStatus.Open,
                "mark merge request as open",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MarkingMergeRequestAsReadyForReview),
                comment,
                progressControls,
                onSuccessOperationDelegate);
        }

        void IConversationDetailsPanelOperations.ReopenMergeRequest(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            ChangeMergeRequestStatus(
                MergeRequestStatus.Open,
                "reopen merge request",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ReopeningMergeRequest),
                comment,
                progressControls,
                onSuccessOperationDelegate);
        }

        void ICompletedMergeRequestStatusPanelOperations.HideBranch()
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "hide branch from merge request");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // TargetId is the reviewed branch, the same id DoLoadReview resolves as
                    // reviewedBranch; the reload afterwards reads the new hidden state through
                    // IsBranchHidden.
                    Plastic.API.HideBranchesById(
                        mRepSpec,
                        new List<long>{mReviewInfo.TargetId});
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    ReloadReview();
                    // Refreshes four branch-related views, more than the two that reviewer changes
                    // refresh, through the null-checked helper.
                    RefreshBranchViews(mWorkspaceWindow);
                });
        }

        void ChangeMergeRequestStatus(
            MergeRequestStatus targetStatus,
            string statusChangeFeatureEvent,
            string progressMessage,
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            // A null or empty comment skips both the comment's usage event and its creation; only
            // the status change is sent.
            bool bHasComment = !string.IsNullOrEmpty(comment);
            if (bHasComment)
            {
                TrackFeatureUseEvent.For(
                    mRepSpec, "add code review conversation comment");
            }

            TrackFeatureUseEvent.For(
                mRepSpec, statusChangeFeatureEvent);

            progressControls.ShowProgress(
                progressMessage);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The comment is created first in the same thread delegate, so if creating it
                    // throws, the status is not changed and the error is shown.
                    if (bHasComment)
                    {
                        Plastic.API.CreateComment(
                            mRepSpec,
                            mReviewInfo.Id,
                            NewCodeReviewComment.CreateConversationComment(
                                comment));
                    }

                    Plastic.API.EditMergeRequestStatus(
                        mRepSpec,
                        mReviewInfo.Id,
                        targetStatus,
                        -1);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Starts a review reload and refreshes branch views, then runs the caller's
                    // callback without waiting for that reload to finish.
                    ReloadReview();
                    mWorkspaceWindow?.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow?.RefreshView(ViewType.BranchExplorerView);
                    onSuccessOperationDelegate();
                });
        }

        void IConversationDetailsPanelOperations.Delete(
            CodeReviewCommentInfo comment)
        {
            // A refusal returns before any usage event or server call.
            if (!mGuiMessage.ShowQuestion(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteDialogTitlePlural),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteCommentQuestion),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteButton)))
                return;

            TrackFeatureUseEvent.For(
                mRepSpec,
                "delete code review comment from conversation");

            // Null progress controls make DeleteComment fall back to mProgressControls.
            DeleteComment(comment, null);
        }

        void IConversationDetailsPanelOperations.UnhideBranch()
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "unhide branch from merge request");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.UnhideBranchesById(
                        mRepSpec,
                        new List<long>{mReviewInfo.TargetId});
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    ReloadReview();
                    RefreshBranchViews(mWorkspaceWindow);
                });
        }

        void IReviewCommentOperations.AddReply(
            long parentId,
            CodeReviewCommentType type,
            int line)
        {
            LineIndexedCodeReviewComments comments;

            // The reply is built against the comments already on the line, so the current revision
            // must be in the map; otherwise nothing happens.
            if (!GetCommentsByRevision().TryGetValue(mCodeReviewState.CurrentRevisionId, out comments))
                return;

            TrackFeatureUseEvent.For(
                mRepSpec,
                "reply code review comment from review changes");

            List<CodeReviewCommentIndented> newReply =
                NewCodeReviewComment.Reply(
                     mReviewInfo.Id,
                     mCodeReviewState.CurrentRevisionId,
                     mCodeReviewState.CurrentChangesetId,
                     parentId,
                     type,
                     line,
                     GetCurrentSEID(),
                     comments.GetComments(line));

            // The reply is only drawn in the line panel here; no server call is made.
            mWindow.UpdateCurrentLineComments(newReply);
        }

        void IReviewCommentOperations.Delete(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "delete code review comment from review changes");

            DeleteComment(comment, progressControls);
        }

        void IReviewCommentOperations.Edit(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            TrackFeatureUseEvent.For(
                mRepSpec,
                "edit code review comment from review changes");

            EditComment(comment, progressControls);
        }

        void IReviewChangesPanelOperations.SetCommentsView(
            ICommentsView commentsView)
        {
            mCommentsView = commentsView;
        }

        bool IReviewChangesPanelOperations.NeedsToBeUpdated(
            RepositorySpec repSpec,
            long workingBrId)
        {
            // True only for a review of a non-changeset object in the same repository whose id
            // equals workingBrId. Example: repObject id 42 in the same repository with workingBrId
            // 42 gives true, while 43 gives false.
            if (mRepObject is ChangesetInfo)
                return false;

            if (!mRepSpec.Equals(repSpec))
                return false;

            if (mRepObject.Id != workingBrId)
                return false;

            return true;
        }

        void IReviewChangesPanelOperations.LoadComments()
        {
            // Loads comments and then fills in missing item paths of conversation comments.
            DoLoadComments(FillConversationCommentItemPathsIfNeeded);
        }

        void IUpdateReviewCommentsOperations.UpdateReviewComments(
            DiffViewEntry entry)
        {
            // Entries that cannot hold comments hide the icons bar and show why; supported ones
            // show the bar and switch the comment panel to the entry's revision.
            if (!CanBeCommented(entry))
            {
                HideCodeReviewIconsBar(mWindow);
                UpdateCommentsForNonSupportedEntry(entry);
                return;
            }

            if (IsWindows() && !entry.IsSingleContributor())
                return;

            ShowCodeReviewIconsBar(mWindow);
            UpdateCommentsForEntry(entry);
        }

        void IUpdateReviewCommentsOperations.UpdateCommentsForRevision(
                long revisionId,
                int commentLineToSelect,
                long commentIdToSelect)
        {
            UpdateCommentsForRevision(
                revisionId,
                commentLineToSelect,
                commentIdToSelect);
        }

        void ReloadReview()
        {
            DoLoadReview(false);
        }

        /// <summary>
        /// Gathers reviewer, user, subscription and merge data in one thread delegate and applies
        /// it in the after delegate. Comments are loaded at the end on both the success and the
        /// failure path. The locals carry results between the two delegates, and the merge fields
        /// keep their defaults when the review is not a branch merge request.
        /// </summary>
        void DoLoadReview(bool bIsFirstLoad)
        {
            bool isCodeReviewTriggerEnabled = false;
            ObjectSubscriptionInfo reviewSubscriptionInfo = null;
            ReviewInfo refreshedReviewInfo = null;

            string ownerName = null;
            BranchInfo reviewedBranch = null;
            string reviewedBranchName = null;
            BranchInfo baseBranch = null;
            bool hasConflictsWithBaseBranch = false;
            bool isCurrentUserAdmin = false;
            bool isBranchHidden = false;

            // Filled with the reviewed branch's ancestors; UpdateSubtitle may then put the base
            // branch in front.
            List<BranchInfo> parentBranches = new List<BranchInfo>();

            string progressText =
                PlasticLocalization.GetString(PlasticLocalization.Name.GettingReviewers);

            // Runs as its own waiter, so the user list for the reviewer picker loads in parallel
            // with the review, and its failure is only logged.
            AsyncLoadAllAvailableUsers();

            mOverlayProgressControls.ShowProgress(progressText);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Reviewers come first because the group-membership check below and
                    // GetCurrentReviewerStatus both read mReviewers.
                    mReviewers = BuildReviewers.From(
                        mRepSpec.Server,
                        mReviewInfo.Owner,
                        Plastic.API.GetReviewers(mRepSpec, mReviewInfo.Id));

                    // The current user is resolved once and reused by later loads; if it stays
                    // null, GetCurrentSEID returns null and group membership is false.
                    if (mCurrentUser == null)
                        mCurrentUser = Plastic.API.GetCurrentUser(mRepSpec.Server);

                    mIsCurrentUserMemberOfAnyReviewerGroup =
                        IsCurrentUserMemberOfAnyReviewerGroup(
                            mRepSpec.Server, mReviewers, GetCurrentSEID());

                    // Only reloads fetch a fresh ReviewInfo; a null result keeps the previous one.
                    if (!bIsFirstLoad)
                    {
                        // progressText is changed on the background side and shown by the progress
                        // delegate at the end, so the overlay text follows the current step.
                        progressText = PlasticLocalization.GetString(
                            PlasticLocalization.Name.GettingReviewInfo);
                        refreshedReviewInfo = Plastic.API.GetReview(
                            mRepSpec,
                            mReviewInfo.Id);
                        if (refreshedReviewInfo != null)
                            mReviewInfo = refreshedReviewInfo;
                    }

                    isCodeReviewTriggerEnabled =
                        Plastic.API.IsCodeReviewEmailTriggerEnabled(mRepSpec);

                    reviewSubscriptionInfo =
                        Plastic.API.GetObjectSubscription(
                            mRepSpec,
                            ObjectType.CodeReview,
                            mReviewInfo.Id,
                            mCurrentUser == null ? null : mCurrentUser.User);

                    // Reviews that are not merge requests targeting a branch stop here, leaving
                    // the owner name, branches and flags at their defaults, which also makes
                    // UpdateSubtitle return early.
                    if (!HasMergeRequestSubtitle(mReviewInfo))
                        return;

                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.GettingMergeRequestInfo);

                    // A null owner gives a null name, which suppresses the subtitle later.
                    ownerName = mReviewInfo.Owner == null ? null
                        : Plastic.API.GetUserName(mRepSpec.Server, mReviewInfo.Owner);

                    reviewedBranch = mBrResolver.GetBranchInfo(
                        mRepSpec, mReviewInfo.TargetId);

                    reviewedBranchName = reviewedBranch == null
                        ? null : reviewedBranch.Name;

                    baseBranch = mBrResolver.GetBranchInfo(
                        mRepSpec, mReviewInfo.MergeDestinationBranchId);

                    hasConflictsWithBaseBranch = HasConflictsWithBaseBranch(
                        mRepSpec, reviewedBranch, baseBranch);

                    isCurrentUserAdmin = Plastic.API.IsAdmin(
                        GetCurrentSEID(), mRepSpec.Server);

                    isBranchHidden = IsBranchHidden(
                        mRepSpec, mReviewInfo.TargetId);

                    parentBranches.AddRange(BranchOperations.GetAncestorBranches(
                        mRepSpec, reviewedBranch, mBrResolver));
                },
                /*afterOperationDelegate*/ delegate
                {
                    mOverlayProgressControls.HideProgress();

                    // Even on failure the comments are still loaded, so a reviewer or merge-info
                    // error does not leave the comment panels empty.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        DoLoadComments(FillConversationCommentItemPathsIfNeeded);
                        return;
                    }

                    // The subscription panel is visible on cloud servers whatever the email
                    // trigger says, and on other servers only when the trigger is enabled.
                    mWindow.SetEmailSubscriptionStatusPanelVisibility(
                        CloudServer.IsCloudServer(mRepSpec.Server)
                        || isCodeReviewTriggerEnabled);

                    mWindow.SetSubscriptionStatus(
                        new SubscriptionStatus(
                            isCodeReviewTriggerEnabled,
                            reviewSubscriptionInfo));

                    if (refreshedReviewInfo != null)
                        mReviewInfo = refreshedReviewInfo;

                    CodeReviewStatus? currentStatus =
                        GetCurrentReviewerStatus(
                            mReviewers, GetCurrentSEID(), mIsCurrentUserMemberOfAnyReviewerGroup);

                    mWindow.SetReviewInfo(
                        mReviewInfo.StatusId,
                        currentStatus,
                        mReviewers,
                        true);

                    mWindow.SetMergeInfo(
                        mReviewInfo.IsMergeRequest,
                        mReviewInfo.MergeRequestStatus,
                        reviewedBranch,
                        baseBranch,
                        hasConflictsWithBaseBranch,
                        isCurrentUserAdmin,
                        isBranchHidden);

                    // The code reviews list is refreshed only on reloads, where status or
                    // reviewers may have changed.
                    if (!bIsFirstLoad)
                        mCodeReviewsViewRefresher.Refresh();

                    UpdateSubtitle(ownerName, reviewedBranch, baseBranch, parentBranches);

                    DoLoadComments(FillConversationCommentItemPathsIfNeeded);
                },
                /*progressDelegate*/ delegate
                {
                    mOverlayProgressControls.ShowProgress(progressText);
                });
        }

        /// <summary>
        /// Serializes comment loads: a call made while a load is running starts nothing and queues
        /// its delegate in the multicast mPendingSuccessOperationDelegate. Example: load A starts,
        /// then B and C arrive, so pending becomes B+C; when A's load succeeds, A's delegate runs,
        /// then B's, then C's, all against the same result.
        /// </summary>
        void DoLoadComments(Action successOperationDelegate)
        {
            if (mIsLoadingComments)
            {
                mPendingSuccessOperationDelegate += successOperationDelegate;
                return;
            }

            mIsLoadingComments = true;

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.GettingReviewComments));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    LoadReviewComments(mRepSpec, mRepObject, mReviewInfo.Id);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mIsLoadingComments = false;
                    mProgressControls.HideProgress();

                    // The queue is taken and cleared before the error check, so on failure the
                    // queued callbacks are dropped instead of carried to the next load.
                    Action pendingSuccessOperationDelegate = mPendingSuccessOperationDelegate;
                    mPendingSuccessOperationDelegate = null;

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The summary and conversation are redrawn before the callers' delegates run,
                    // and those delegates read the freshly stored caches.
                    UpdateReviewComments();

                    successOperationDelegate();
                    pendingSuccessOperationDelegate?.Invoke();
                    ShowHelpForCodeReview(false);
                });
        }

        /// <summary>
        /// Builds the merge-request subtitle; it does nothing unless the review is a branch merge
        /// request with an owner name, a named reviewed branch and at least one ancestor.
        /// </summary>
        void UpdateSubtitle(
            string ownerName,
            BranchInfo reviewedBranch,
            BranchInfo baseBranchInfo,
            List<BranchInfo> parentBranches)
        {
            if (!HasMergeRequestSubtitle(mReviewInfo))
                return;

            string reviewedBranchName =
                reviewedBranch == null ? null : reviewedBranch.Name;

            if (string.IsNullOrEmpty(ownerName)
                || string.IsNullOrEmpty(reviewedBranchName)
                || parentBranches.Count == 0)
                return;

            long baseBranchId = mReviewInfo.MergeDestinationBranchId;

            // Example: ancestors [main/task, main] with a base id equal to main's id stay as they
            // are; a base branch not among them is inserted first, giving [base, main/task, main].
            if (baseBranchInfo != null
                && !ContainsBranchId(parentBranches, baseBranchId))
            {
                parentBranches.Insert(0, baseBranchInfo);
            }

            bool isCompleted =
                mReviewInfo.MergeRequestStatus == MergeRequestStatus.Completed;
            bool isClosed = mReviewInfo.MergeRequestStatus == MergeRequestStatus.Closed;

            // Completed merge requests use their own title format; both formats take the owner
            // name and the reviewed branch name.
            PlasticLocalization.Name nameId = isCompleted
                ? PlasticLocalization.Name.MergeRequestCompleteTitleFormat
                : PlasticLocalization.Name.MergeRequestTitleFormat;

            mWindow.SetSubtitle(
                PlasticLocalization.GetString(
                    nameId, ownerName, reviewedBranchName),
                reviewedBranch.Id,
                parentBranches,
                baseBranchId,
                !(isCompleted || isClosed));
        }

        /// <summary>
        /// Subtitle and merge data are loaded and shown only for merge requests whose target is a
        /// branch.
        /// </summary>
        static bool HasMergeRequestSubtitle(ReviewInfo reviewInfo)
        {
            return reviewInfo.IsMergeRequest
                && reviewInfo.TargetType == ObjectType.Branch;
        }

        /// <summary>
        /// Loads every user for the reviewer picker; errors are logged, not shown, and leave the
        /// window's user list untouched.
        /// </summary>
        void AsyncLoadAllAvailableUsers()
        {
            SecurityMember[] users = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    users = Plastic.API.GetUsers(mRepSpec.Server, string.Empty);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.LogException(
                            "AsyncLoadAllAvailableUsers", waiter.Exception);
                        return;
                    }

                    mWindow.SetAllAvailableUsers(users);
                });
        }

        /// <summary>
        /// Reads mReviewers, which starts as an empty list, so help can be shown before reviewers
        /// load.
        /// </summary>
        void ShowHelpForCodeReview(bool bFromHelpButton)
        {
            ShowHelp.ForCodeReview(
                mEvents,
                mGuiHelp,
                GetCommentSummaryData(),
                GetCurrentSEID(),
                mReviewers.Select(reviewer => reviewer.Info.Reviewer),
                mHelpPanel,
                bFromHelpButton);
        }

        /// <summary>
        /// Runs inside a thread delegate in every caller; it fetches the comments once and derives
        /// the summary, the per-revision index and the conversation list from that same list,
        /// storing each under mLock.
        /// </summary>
        void LoadReviewComments(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            long reviewId)
        {
            // An upgrade-server error is kept in mPendingUpgradeServerError instead of thrown, and
            // the empty list then leaves all three caches empty.
            IList comments = GetReviewComments(repSpec, reviewId, out mPendingUpgradeServerError);

            SetCommentSummaryData(BuildCommentSummaryData.From(repSpec, comments));
            SetCommentsByRevision(BuildCommentsByRevision(comments));
            SetConversationComments(
                BuildConversationComments.FromList(
                    repSpec, repObject, comments, mGetDifferences));
        }

        /// <summary>
        /// Only the upgrade-server error is swallowed; any other exception propagates to the waiter
        /// and is displayed by the caller's after delegate.
        /// </summary>
        static IList GetReviewComments(
            RepositorySpec repSpec, long reviewId, out Exception upgradeServerError)
        {
            upgradeServerError = null;
            try
            {
                return Plastic.API.GetReviewComments(repSpec, reviewId);
            }
            catch (Exception ex)
            {
                if (!ExceptionsHandler.IsUpgradeServerForNewCodeReviewError(ex))
                    throw;

                upgradeServerError = ex;
                return new ArrayList();
            }
        }

        void UpdateReviewComments()
        {
            // Called only after a successful load, from after delegates or their callbacks; a
            // stored upgrade-server error is shown before the panels are drawn.
            ShowUpgradeServerErrorIfPending();

            GuiCommentsAnalysisData commentSummaryData =
                GetCommentSummaryData();

            mWindow.ShowCommentSummary(commentSummaryData);

            // Counts are for the current user; before that user is resolved, GetCurrentSEID passes
            // null.
            mWindow.SetPendingComments(
                commentSummaryData.GetNumOfPendingChanges(GetCurrentSEID()),
                commentSummaryData.GetNumOfPendingQuestions(GetCurrentSEID()));

            mWindow.ShowConversation(
                GetConversationComments(),
                mCurrentUser);
        }

        /// <summary>
        /// Clears the stored error before showing it, so each upgrade-server error is displayed
        /// once even though several redraws may follow.
        /// </summary>
        void ShowUpgradeServerErrorIfPending()
        {
            if (mPendingUpgradeServerError == null)
                return;

            Exception ex = mPendingUpgradeServerError;
            mPendingUpgradeServerError = null;
            ExceptionsHandler.DisplayException(mGuiMessage, ex);
        }

        /// <summary>
        /// Starts a background fill only when some file comment lacks its item path; the fill works
        /// on the cached comment objects, and then the window is asked to redraw their paths.
        /// </summary>
        void FillConversationCommentItemPathsIfNeeded()
        {
            List<GuiConversationComment> comments =
                GetConversationComments();

            if (AreConversationCommentItemPathsFilled(comments))
                return;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The list is read again here rather than reusing comments, so a load that
                    // finished in between is the one filled.
                    BuildConversationComments.FillItemPaths(
                        mRepSpec,
                        mRepObject,
                        GetConversationComments(),
                        mGetDifferences);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWindow.RedrawConversationCommentItemPaths();
                });
        }

        /// <summary>
        /// Id -1 marks a comment never saved, so it is created; any other id is updated. After the
        /// reload, the line panel is redrawn only when the comment belongs to the revision and line
        /// currently shown, so edits elsewhere do not disturb the panel.
        /// </summary>
        void EditComment(
            CodeReviewCommentInfo comment, IProgressControls progressControls)
        {
            // Null progress controls fall back to the window's main ones.
            progressControls = progressControls != null ?
                progressControls : mProgressControls;

            progressControls.ShowProgress(
                GetEditCommentProgressMessage(comment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    if (comment.Id == -1)
                    {
                        Plastic.API.CreateComment(
                            mRepSpec,
                            mReviewInfo.Id,
                            comment);
                    }
                    else
                    {
                        Plastic.API.UpdateComment(
                            mRepSpec,
                            mReviewInfo.Id,
                            comment);
                    }

                    LoadReviewComments(mRepSpec, mRepObject, mReviewInfo.Id);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateReviewComments();
                    mCodeReviewsViewRefresher.Refresh();

                    if (comment.RevisionId != mCodeReviewState.CurrentRevisionId)
                        return;

                    int line = CodeReviewCommentLocationSpec.GetLine(comment);
                    if (line != mCodeReviewState.CurrentLine)
                        return;

                    UpdateCurrentLineComments(
                        mWindow, GetCommentsByRevision(),
                        mCodeReviewState.CurrentRevisionId, line);
                });
        }

        void DeleteComment(CodeReviewCommentInfo comment, IProgressControls progressControls)
        {
            int targetLine = CodeReviewCommentLocationSpec.GetLine(comment);

            // A draft with id -1 exists only in the window, so it is dropped by redrawing the line
            // from the cached comments, with no server call or progress.
            if (comment.Id == -1)
            {
                UpdateCurrentLineComments(
                    mWindow, GetCommentsByRevision(),
                    mCodeReviewState.CurrentRevisionId, targetLine);
                return;
            }

            progressControls = progressControls != null ?
                progressControls : mProgressControls;

            progressControls.ShowProgress(
                GetDeleteCommentProgressMessage(comment.Type));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.DeleteComment(mRepSpec, comment.Id);

                    LoadReviewComments(mRepSpec, mRepObject, mReviewInfo.Id);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateReviewComments();
                    mCodeReviewsViewRefresher.Refresh();

                    if (comment.RevisionId != mCodeReviewState.CurrentRevisionId)
                        return;

                    // A deleted comment on another line clears the selection by redrawing the
                    // revision with -1 for both line and id; one on the current line redraws that
                    // line in place.
                    if (targetLine != mCodeReviewState.CurrentLine)
                    {
                        UpdateRevisionComments(
                            mWindow, GetCommentsByRevision(),
                            mCodeReviewState.CurrentRevisionId, -1, -1);
                    }
                    else
                    {
                        UpdateCurrentLineComments(
                            mWindow, GetCommentsByRevision(),
                            mCodeReviewState.CurrentRevisionId, targetLine);
                    }
                });
        }

        /// <summary>
        /// Has three outcomes: no comments anywhere in the review, none for this revision, or icons
        /// for the revision; a comment is selected only when both line and id are given, with
        /// neither being -1.
        /// </summary>
        void UpdateRevisionComments(
            IMergeRequestWindow codeReviewWindow,
            GuiCommentsByRev commentsByRevision,
            long revisionId,
            int commentLineToSelect,
            long commentIdToSelect)
        {
            // An empty map means the review has no file comments at all, which gets a different
            // message than a revision with none.
            if (commentsByRevision.Count == 0)
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoComments();
                return;
            }

            LineIndexedCodeReviewComments comments;
            if (!commentsByRevision.TryGetValue(revisionId, out comments))
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoCommentsForFile();
                return;
            }

            codeReviewWindow.ShowIcons(
                GetCodeReviewIcons.From(comments));

            if (commentLineToSelect != -1 && commentIdToSelect != -1)
            {
                codeReviewWindow.SelectComment(
                    commentLineToSelect, commentIdToSelect);
                return;
            }

            codeReviewWindow.ShowNoCommentsToShow();
        }

        void UpdateCommentsForRevision(
            long revisionId,
            int commentLineToSelect,
            long commentIdToSelect)
        {
            // Switching to the revision already shown does nothing, so repeated selection of the
            // same entry neither resets the line nor redraws.
            if (mCodeReviewState.CurrentRevisionId == revisionId)
                return;

            mCodeReviewState.CurrentRevisionId = revisionId;
            // A real switch clears CurrentLine, then draws from the cache or, if comments were
            // never loaded, after a load.
            mCodeReviewState.CurrentLine = -1;

            if (GetCommentsByRevision() != null)
            {
                UpdateRevisionComments(
                    mWindow, GetCommentsByRevision(),
                    revisionId, commentLineToSelect, commentIdToSelect);
                return;
            }

            // The lambda captures revisionId and the selection, so the draw uses this call's
            // values even if it runs as a queued delegate after another caller's load.
            DoLoadComments(() =>
            {
                UpdateRevisionComments(
                    mWindow, GetCommentsByRevision(),
                    revisionId, commentLineToSelect, commentIdToSelect);
            });
        }

        static bool ContainsBranchId(List<BranchInfo> items, long id)
        {
            foreach (BranchInfo item in items)
            {
                if (item.Id == id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Comments with RevisionId -1 belong to the conversation and not to a file, so they need
        /// no path; an empty list counts as filled.
        /// </summary>
        static bool AreConversationCommentItemPathsFilled(
            List<GuiConversationComment> comments)
        {
            foreach (GuiConversationComment comment in comments)
            {
                if (comment.Info.RevisionId == -1)
                    continue;

                if (string.IsNullOrEmpty(comment.ItemPath))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Unsaved comments (id -1) get an adding message by type, with Discarded getting its own
        /// text; saved ones get the saving message. A type without a case falls back to the generic
        /// saving text.
        /// </summary>
        static string GetEditCommentProgressMessage(CodeReviewCommentInfo comment)
        {
            if (comment.Id != -1)
                return GetSaveCommentProgressMessage(comment.Type);

            switch (comment.Type)
            {
                case CodeReviewCommentType.RequestChange:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.AddingChangeRequest);
                case CodeReviewCommentType.Question:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.AddingQuestion);
                case CodeReviewCommentType.Comment:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.AddingComment);
                case CodeReviewCommentType.Discarded:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiscardingChangeRequest);
            }

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.SavingComment);
        }

        /// <summary>
        /// Only change requests and questions have their own text; every other type, including
        /// Comment and Discarded, uses the generic one.
        /// </summary>
        static string GetSaveCommentProgressMessage(CodeReviewCommentType type)
        {
            switch (type)
            {
                case CodeReviewCommentType.RequestChange:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.SavingChangeRequest);
                case CodeReviewCommentType.Question:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.SavingQuestion);
            }

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.SavingComment);
        }

        /// <summary>
        /// Same split as saving: change requests and questions have their own text, and any other
        /// type uses the comment text.
        /// </summary>
        static string GetDeleteCommentProgressMessage(CodeReviewCommentType type)
        {
            switch (type)
            {
                case CodeReviewCommentType.RequestChange:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DeletingChangeRequest);
                case CodeReviewCommentType.Question:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DeletingQuestion);
            }

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.DeletingComment);
        }

        /// <summary>
        /// Like UpdateRevisionComments, but it marks the icon of the given line and shows that
        /// line's thread; a null list from GetIndentedComments shows the no-comments-to-show state
        /// instead.
        /// </summary>
        static void UpdateCurrentLineComments(
                IMergeRequestWindow codeReviewWindow,
                GuiCommentsByRev commentsByRevision,
                long revisionId,
                int line)
        {
            if (commentsByRevision.Count == 0)
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoComments();
                return;
            }

            LineIndexedCodeReviewComments comments;
            if (!commentsByRevision.TryGetValue(revisionId, out comments))
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoCommentsForFile();
                return;
            }

            codeReviewWindow.ShowIcons(
                GetCodeReviewIcons.From(comments));

            codeReviewWindow.SetIconAsSelected(line);

            List<CodeReviewCommentIndented> commentList =
                comments.GetIndentedComments(line);

            if (commentList == null)
            {
                codeReviewWindow.ShowNoCommentsToShow();
                return;
            }

            codeReviewWindow.UpdateCurrentLineComments(commentList);
        }

        /// <summary>
        /// Indexes file comments by revision; conversation comments with RevisionId -1 are left
        /// out. Null or empty input gives an empty map rather than null, which matters because
        /// callers read null as never loaded. Example: revision ids 5, 5, 7, -1 give key 5 with two
        /// comments and key 7 with one.
        /// </summary>
        static GuiCommentsByRev BuildCommentsByRevision(IList comments)
        {
            GuiCommentsByRev result = new GuiCommentsByRev();

            if (comments == null)
                return result;

            if (comments.Count == 0)
                return result;

            foreach (CodeReviewCommentInfo commentInfo in comments)
            {
                if (commentInfo.RevisionId == -1)
                    continue;

                LineIndexedCodeReviewComments newList;
                if (!result.TryGetValue(commentInfo.RevisionId, out newList))
                {
                    newList = new LineIndexedCodeReviewComments();
                    result.Add(commentInfo.RevisionId, newList);
                }

                newList.Add(commentInfo);
            }

            return result;
        }

        /// <summary>
        /// Compares by SEID equality against each reviewer entry, so group entries take part too.
        /// </summary>
        bool ContainsReviewer(SEID user)
        {
            return mReviewers.Any(reviewer => reviewer.Info.Reviewer.Equals(user));
        }

        /// <summary>
        /// Null until DoLoadReview resolves the current user.
        /// </summary>
        SEID GetCurrentSEID()
        {
            if (mCurrentUser == null)
                return null;

            return mCurrentUser.User;
        }

        /// <summary>
        /// Returns true only for a user who is not a direct reviewer but appears as a non-group
        /// member of some group reviewer; a direct reviewer returns false at once. Each group is
        /// expanded by a server call, so this runs inside the thread delegate.
        /// </summary>
        static bool IsCurrentUserMemberOfAnyReviewerGroup(
            string server,
            List<GuiReviewer> reviewers,
            SEID currentUser)
        {
            if (currentUser == null)
                return false;

            if (reviewers.Any(r => r.Info.Reviewer.Equals(currentUser)))
                return false;

            foreach (GuiReviewer reviewer in reviewers)
            {
                if (!reviewer.Info.Reviewer.IsGroup)
                    continue;

                SecurityMember[] groupMembers = Plastic.API.GetGroupMembers(
                    server, reviewer.Name, true);

                if (groupMembers == null)
                    continue;

                foreach (SecurityMember groupMember in groupMembers)
                {
                    if (groupMember.IsGroup)
                        continue;

                    // Members are matched by name against the SEID's Data, not by SEID equality.
                    if (!groupMember.Name.Equals(currentUser.Data))
                        continue;

                    return true;
                }
            }

            return false;
        }

        static bool HasConflictsWithBaseBranch(
            RepositorySpec repSpec, BranchInfo reviewedBranch, BranchInfo baseBranch)
        {
            return false;
        }

        static bool IsBranchHidden(
            RepositorySpec repSpec, long branchId)
        {
            // Narrows the hidden-branches query to one id. Example: branchId 42 appends "and id =
            // 42" to the base query.
            string query = string.Format(
                "{0} and id = {1}",
                QueryConstants.BuildHiddenBranchesQuery(),
                branchId);

            QueryResult queryData = Plastic.API.FindQuery(repSpec, query);

            // The branch counts as hidden when the first result set has any row; a null result, no
            // result sets or a null first set all count as not hidden.
            return queryData?.Result?.Length > 0 && queryData.Result[0] != null
                && ((ICollection)queryData.Result[0]).Count > 0;
        }

        static CodeReviewStatus? GetCurrentReviewerStatus(
            List<GuiReviewer> reviewers, SEID currentUser, bool isMemberOfAnyReviewerGroup)
        {
            // Direct reviewers get their stored status, a member reached only through a group gets
            // Unknown, and anyone else gets null.
            GuiReviewer reviewer = reviewers.FirstOrDefault(
                r => r.Info.Reviewer.Equals(currentUser));

            if (reviewer != null)
                return reviewer.Info.Status;

            return isMemberOfAnyReviewerGroup ? (CodeReviewStatus?)CodeReviewStatus.Unknown : null;
        }

        /// <summary>
        /// These getters and setters lock only around reading or replacing a field, because
        /// LoadReviewComments replaces the fields from background threads while UI handlers read
        /// them.
        /// </summary>
        GuiCommentsAnalysisData GetCommentSummaryData()
        {
            lock (mLock)
            {
                return mCommentSummaryData;
            }
        }

        void SetCommentSummaryData(GuiCommentsAnalysisData commentSummaryData)
        {
            lock (mLock)
            {
                mCommentSummaryData = commentSummaryData;
            }
        }

        /// <summary>
        /// Null until the first load; callers use null to decide whether to load before drawing.
        /// </summary>
        GuiCommentsByRev GetCommentsByRevision()
        {
            lock (mLock)
            {
                return mCommentsByRevision;
            }
        }

        void SetCommentsByRevision(GuiCommentsByRev commentsByRevision)
        {
            lock (mLock)
            {
                mCommentsByRevision = commentsByRevision;
            }
        }

        List<GuiConversationComment> GetConversationComments()
        {
            lock (mLock)
            {
                return mConversationComments;
            }
        }

        void SetConversationComments(
            List<GuiConversationComment> conversationComments)
        {
            lock (mLock)
            {
                mConversationComments = conversationComments;
            }
        }

        void UpdateCommentsForEntry(DiffViewEntry entry)
        {
            UpdateCommentsForRevision(
                entry.GetRevisionId(),
                mCodeReviewState.CommentLineToSelect,
                mCodeReviewState.CommentIdToSelect);

            // -1 means no pending selection; otherwise the selection is applied once to the text
            // box and then cleared, so later visits to the entry do not select it again.
            if (mCodeReviewState.CommentLineToSelect == -1)
                return;

            mWindow.SelectCommentOnTextBoxAtLine(
                entry,
                mCodeReviewState.CommentLineToSelect,
                mCodeReviewState.CommentIdToSelect);

            mCodeReviewState.CommentLineToSelect = -1;
            mCodeReviewState.CommentIdToSelect = -1;
        }

        bool CanBeCommented(DiffViewEntry entry)
        {
            return GetNoReviewCommentsSupportedReason(entry) ==
                UnsupportedCommentsReason.CommentsSupported;
        }

        UnsupportedCommentsReason GetNoReviewCommentsSupportedReason(
            DiffViewEntry entry)
        {
            // Checks run in order, so an xlinked entry from another repository reports
            // XlinkedRepo, and only entries from this repository reach the file-type check.
            if (entry.HasAnyXlinkEntry())
                return UnsupportedCommentsReason.XlinkedRepo;

            if (!mRepSpec.Equals(entry.RepSpec))
                return UnsupportedCommentsReason.DifferentRepos;

            if (GetDiffViewerType.IsCommentsSupportedType(
                entry, mPreviewGeneratorFactory))
                return UnsupportedCommentsReason.CommentsSupported;

            return UnsupportedCommentsReason.NotSupportedFileType;
        }

        string GetNoReviewCommentsSupportedReasonString(DiffViewEntry entry)
        {
            UnsupportedCommentsReason reason =
                GetNoReviewCommentsSupportedReason(entry);

            switch (reason)
            {
                case UnsupportedCommentsReason.XlinkedRepo:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.NoReviewCommentsSupportedXlinkedRepo);
                case UnsupportedCommentsReason.DifferentRepos:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.NoReviewCommentsSupportedDifferentRepos);
                case UnsupportedCommentsReason.NotSupportedFileType:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.NoReviewCommentsSupportedUnsupportedFileType);
            }

            // CommentsSupported has no message and yields an empty string.
            return string.Empty;
        }

        enum UnsupportedCommentsReason
        {
            CommentsSupported,
            XlinkedRepo,
            DifferentRepos,
            NotSupportedFileType
        }

        /// <summary>
        /// Hiding and unhiding refresh more views than reviewer changes do, including the
        /// changesets view; a null workspace window skips them all.
        /// </summary>
        static void RefreshBranchViews(IWorkspaceWindow workspaceWindow)
        {
            if (workspaceWindow == null)
                return;

            workspaceWindow.RefreshView(ViewType.BranchesView);
            workspaceWindow.RefreshView(ViewType.BranchExplorerView);
            workspaceWindow.RefreshView(ViewType.BranchesListPopup);
            workspaceWindow.RefreshView(ViewType.ChangesetsView);
        }

        void ShowCodeReviewIconsBar(IMergeRequestWindow view)
        {
            view.ShowIconsBar();
        }

        void HideCodeReviewIconsBar(IMergeRequestWindow view)
        {
            view.HideIconsBar();
        }

        bool IsWindows()
        {
            return false;
        }

        readonly GuiGetDifferences mGetDifferences;

        /// <summary>
        /// Resolved by the first review load that succeeds in getting it, then reused by every
        /// later call.
        /// </summary>
        ResolvedUser mCurrentUser;
        /// <summary>
        /// Recomputed on each review load; it decides between UpdateReviewer and
        /// LegacyUpdateReviewer.
        /// </summary>
        bool mIsCurrentUserMemberOfAnyReviewerGroup;

        /// <summary>
        /// Starts empty so help and ContainsReviewer work before the first load.
        /// </summary>
        List<GuiReviewer> mReviewers = new List<GuiReviewer>();
        /// <summary>
        /// Set when DoLoadComments starts a load and cleared in that load's after delegate.
        /// </summary>
        bool mIsLoadingComments;
        /// <summary>
        /// Multicast delegate of callbacks queued while a load was running; the running load takes
        /// and clears it.
        /// </summary>
        Action mPendingSuccessOperationDelegate;

        /// <summary>
        /// Written by LoadReviewComments and consumed once by ShowUpgradeServerErrorIfPending.
        /// </summary>
        Exception mPendingUpgradeServerError;

        GuiHelp mGuiHelp = GuiHelp.ForPlastic();
        /// <summary>
        /// Null means comments were never loaded; an empty map means they were loaded and there are
        /// no file comments.
        /// </summary>
        GuiCommentsByRev mCommentsByRevision;
        GuiCommentsAnalysisData mCommentSummaryData;
        List<GuiConversationComment> mConversationComments;
        RepositorySpec mRepSpec;
        RepObjectInfo mRepObject;
        ReviewInfo mReviewInfo;
        BranchResolver mBrResolver;
        ShowHelp.IHelpPanel mHelpPanel;
        CodeReviewState mCodeReviewState;
        OpenedCodeReviewWindows.IRefreshableCodeReviewWindow
            mRefreshReviewBranchPanel;
        IRefreshableView mCodeReviewsViewRefresher;
        IWorkspaceWindow mWorkspaceWindow;
        ICommentsView mCommentsView;

        /// <summary>
        /// Guards the three comment cache fields against concurrent replacement and reads.
        /// </summary>
        object mLock = new object();

        readonly IMergeRequestWindow mWindow;
        readonly GuiHelpEvents mEvents;
        readonly IPreviewGeneratorFactory mPreviewGeneratorFactory;
        readonly IProgressControls mProgressControls;
        readonly IProgressControls mOverlayProgressControls;
        readonly IGuiMessage mGuiMessage;
    }
}
