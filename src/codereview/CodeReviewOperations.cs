/*
 * Drives a code review window: it loads a review's reviewers, email subscription state and
 * comments from the server on background threads, and pushes the results into the window through
 * ICodeReviewWindow. Most operations share one pattern. A ThreadWaiter worker delegate calls
 * Plastic.API and often reloads all review comments. The after delegate then either reports the
 * exception or redraws the window. LoadReviewComments caches the fetched comments under a lock as
 * a summary, a per-revision line index and a conversation list, and later UI actions read those
 * caches. Initialize must run before LoadReview. The shared CodeReviewState tracks the revision
 * and line on screen, so edits and deletes redraw only what is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.MergeRequest;
using Codice.CM.Client.Differences.CodeReview;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.CodeReview.Conversation;
using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments;
using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary;
using PlasticGui.WorkspaceWindow.Security;
using PlasticGui.Help;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    /// <summary>
    /// Implements the panel interfaces of the review window in one object, so the header,
    /// reviewers, status, subscription, icons bar, changes and conversation panels all share the
    /// same review identity, cached comments and current-user data.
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
        IConversationCommentOperations
    {
        /// <summary>
        /// Everything this class changes on screen goes through this view interface. The class
        /// calls it only from the after delegates or from direct UI handlers, never from the worker
        /// delegates.
        /// </summary>
        public interface ICodeReviewWindow
        {
            void ShowNoComments();
            void ShowNoCommentsForFile();
            void ShowNoCommentsToShow();
            void ShowNoCommentsSupported(string reason);
            void ShowLineComments(
                int line,
                long commentId,
                List<CodeReviewCommentIndented> comments,
                SEID currentSEID);
            void UpdateCurrentLineComments(List<CodeReviewCommentIndented> comments);
            void ShowIcons(LineIndexedCodeReviewIcons icons);
            void SetIconAsSelected(int line);
            void SelectComment(int line, long commentId);
            void CleanIcons();
            void ShowCommentSummary(CommentSummaryData data);
            void SetPendingComments(
                int numOfOwnPendingChanges,
                int numOfOwnPendingQuestions);
            void ShowConversation(
                List<ConversationComment> comments,
                ResolvedUser currentUser);
            void HandleUnsavedComment(out bool cancel);
            void ShowIconsBar();
            void HideIconsBar();
            void SelectCommentOnTextBoxAtLine(
                DiffViewEntry entry, int line, long commentId);
            void SetReviewers(List<Reviewer> reviewers);
            void SetEmailSubscriptionStatusPanelVisibility(bool isVisible);
            void SetSubscriptionStatus(SubscriptionStatus status);
            void DisableSubscriptionButton();
            void EnableSubscriptionButton();
            void SetReviewStatus(int? reviewStatusId);
            void SetCurrentReviewerStatus(CodeReviewStatus? currentReviewerStatus);
            void RedrawConversationCommentItemPaths();

            UserGroupData AskForUser(RepositorySpec repSpec);
            void SetAllAvailableUsers(SecurityMember[] users);
        }

        /// <summary>
        /// Receives only the UI collaborators, which stay fixed for the object's lifetime. The
        /// review itself is bound later by Initialize.
        /// </summary>
        public CodeReviewOperations(
            GuiHelpEvents events,
            ICodeReviewWindow window,
            IPreviewGeneratorFactory previewGeneratorFactory,
            IGetDifferences getDifferences,
            IProgressControls progressControls,
            IGuiMessage guiMessage)
        {
            mEvents = events;
            mWindow = window;
            mPreviewGeneratorFactory = previewGeneratorFactory;
            mGetDifferences = getDifferences;
            mProgressControls = progressControls;
            mGuiMessage = guiMessage;
        }

        /// <summary>
        /// Binds the object to one review. It must be called before LoadReview or any panel
        /// operation, since every server call reads mRepSpec, mReviewId and mRepObject, and several
        /// paths dereference mCodeReviewState and the refreshers without null checks.
        /// </summary>
        public void Initialize(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            long reviewId,
            SEID owner,
            ShowHelp.IHelpPanel helpPanel,
            CodeReviewState codeReviewState,
            OpenedCodeReviewWindows.IRefreshableCodeReviewWindow refreshReviewBranchPanel,
            IRefreshableView codeReviewsViewRefresher)
        {
            mRepSpec = repSpec;
            mRepObject = repObject;
            mReviewId = reviewId;
            mOwner = owner;
            mHelpPanel = helpPanel;
            mCodeReviewState = codeReviewState;
            mRefreshReviewBranchPanel = refreshReviewBranchPanel;
            mCodeReviewsViewRefresher = codeReviewsViewRefresher;
        }

        /// <summary>
        /// First load: unlike reloads, it does not fetch ReviewInfo and does not refresh the code
        /// reviews list.
        /// </summary>
        public void LoadReview()
        {
            DoLoadReview(true);
        }

        /// <summary>
        /// Used when the selected diff entry cannot take comments, such as an xlinked item, another
        /// repository or an unsupported file type. The window shows the reason instead of comment
        /// icons.
        /// </summary>
        public void UpdateCommentsForNonSupportedEntry(DiffViewEntry entry)
        {
            // Clears the current revision so that returning later to a commentable entry is not
            // treated as the same revision, which would skip UpdateCommentsForRevision.
            mCodeReviewState.CurrentRevisionId = -1;

            // A non-null cache means comments were already loaded, so only the reason is shown.
            // Otherwise the comments are fetched first so that the summary and conversation panels
            // are filled too.
            if (GetCommentsByRevision() != null)
            {
                mWindow.ShowNoCommentsSupported(
                    GetNoReviewCommentsSupportedReasonString(entry));
                return;
            }

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.GettingReviewComments));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateReviewComments();

                    mWindow.ShowNoCommentsSupported(
                        GetNoReviewCommentsSupportedReasonString(entry));
                    ShowHelpForCodeReview(false);
                });
        }

        /// <summary>
        /// Refreshes the review branch panel before reloading the review data.
        /// </summary>
        void IHeaderPanelOperations.ReloadReview()
        {
            mRefreshReviewBranchPanel.Update(false);
            ReloadReview();
        }

        void IHeaderPanelOperations.ShowHelpForCodeReview(bool bFromHelpButton)
        {
            ShowHelpForCodeReview(bFromHelpButton);
        }

        /// <summary>
        /// The false argument is passed through unchanged to the link builder.
        /// </summary>
        string IHeaderPanelOperations.GetCodeReviewLink()
        {
            return GetCodeReviewPlasticLink.From(
                mRepSpec, mReviewId, false);
        }

        /// <summary>
        /// Stores the current user's new verdict and then posts a status comment recording it. Both
        /// calls run in order in the worker, so if UpdateReviewer throws, no status comment is
        /// created.
        /// </summary>
        void IStatusPanelOperations.UpdateCurrentReviewerStatus(
            CodeReviewStatus status, string comment)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.UpdateReviewer(
                        mRepSpec, mReviewId, GetCurrentSEID(), status);

                    // Normalises a null comment to an empty string before it is stored in the
                    // status comment.
                    if (string.IsNullOrEmpty(comment))
                        comment = string.Empty;

                    Plastic.API.CreateComment(
                        mRepSpec,
                        mReviewId,
                        NewCodeReviewComment.CreateNewStatusComment(
                            status, comment));
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A full reload picks up the new reviewer status, the status comment and any
                    // review status change.
                    ReloadReview();
                });
        }

        /// <summary>
        /// Asks the window for a user and, unless nothing was chosen or the user is already a
        /// reviewer, adds them and posts a "review requested" comment.
        /// </summary>
        void IReviewersPanelOperations.AddReviewer()
        {
            UserGroupData selected = mWindow.AskForUser(mRepSpec);

            // A null result or a false Result flag counts as no selection, and nothing is sent to
            // the server.
            if (selected == null || !selected.Result)
                return;

            // The duplicate check uses mReviewers from the last load, so a reviewer added
            // elsewhere since then is not detected here.
            if (ContainsReviewer(selected.User))
                return;

            TrackFeatureUseEvent.For(mRepSpec, "add reviewer");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.AddReviewer(
                        mRepSpec, mReviewId, selected.User);

                    Plastic.API.CreateComment(mRepSpec, mReviewId,
                        NewCodeReviewComment.CreateRequestedReviewFromComment(selected.User));
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    ReloadReview();
                });
        }

        /// <summary>
        /// Removes the reviewer on the server. The after delegate reloads the review whether or not
        /// the call failed.
        /// </summary>
        void IReviewersPanelOperations.RemoveReviewer(SEID reviewer)
        {
            TrackFeatureUseEvent.For(mRepSpec, "remove reviewer");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.RemoveReviewer(mRepSpec, mReviewId, reviewer);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }

                    ReloadReview();
                });
        }

        /// <summary>
        /// Sets the reviewer's status back to Pending and posts a new "review requested" comment
        /// for them. Like RemoveReviewer, it reloads even after an error has been displayed.
        /// </summary>
        void IReviewersPanelOperations.ReRequestReview(SEID reviewer)
        {
            TrackFeatureUseEvent.For(mRepSpec, "re-request review");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.UpdateReviewer(
                        mRepSpec, mReviewId, reviewer, CodeReviewStatus.Pending);

                    Plastic.API.CreateComment(mRepSpec, mReviewId,
                        NewCodeReviewComment.CreateRequestedReviewFromComment(reviewer));
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }

                    ReloadReview();
                });
        }

        /// <summary>
        /// Subscribes the current user to all events of this review. The button stays disabled
        /// while the call runs and is re-enabled whether or not the call succeeds.
        /// </summary>
        void IEmailSubscriptionStatusOperations.SubscribeCurrentUser()
        {
            ObjectSubscriptionInfo subscriptionInfo = null;

            mWindow.DisableSubscriptionButton();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // mCurrentUser is dereferenced here, so this relies on DoLoadReview having
                    // resolved the current user.
                    subscriptionInfo = Plastic.API.CreateOrUpdateObjectSubscription(
                        mRepSpec,
                        ObjectType.CodeReview,
                        mReviewId,
                        ObjectSubscriptionReason.AllEvents,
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

                    // The returned subscription info replaces the panel state directly, without a
                    // full reload.
                    mWindow.SetSubscriptionStatus(
                        new SubscriptionStatus(true, subscriptionInfo));
                });
        }

        /// <summary>
        /// Unsubscribes by updating the same subscription with reason None rather than deleting it.
        /// The button handling matches SubscribeCurrentUser.
        /// </summary>
        void IEmailSubscriptionStatusOperations.UnsubscribeCurrentUser()
        {
            ObjectSubscriptionInfo subscriptionInfo = null;

            mWindow.DisableSubscriptionButton();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    subscriptionInfo = Plastic.API.UpdateObjectSubscription(
                        mRepSpec,
                        ObjectType.CodeReview,
                        mReviewId,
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

                    mWindow.SetSubscriptionStatus(
                        new SubscriptionStatus(true, subscriptionInfo));
                });
        }

        /// <summary>
        /// The window decides whether an unsaved comment blocks changing the selection, and can set
        /// cancel to stop the change.
        /// </summary>
        void ICodeReviewIconsBarListener.BeforeSelectedCommentChanged(out bool cancel)
        {
            mWindow.HandleUnsavedComment(out cancel);
        }

        /// <summary>
        /// Shows the comment thread for a line in the current revision. The line is stored first so
        /// that later edits and deletes can tell whether they touch the thread on screen.
        /// </summary>
        void ICodeReviewIconsBarListener.CommentSelected(int line, long commentId)
        {
            mCodeReviewState.CurrentLine = line;

            LineIndexedCodeReviewComments comments;
            // If the current revision has no comments, nothing is redrawn; the window keeps
            // showing its previous state.
            if (!GetCommentsByRevision().TryGetValue(
                    mCodeReviewState.CurrentRevisionId, out comments))
            {
                return;
            }

            List<CodeReviewCommentIndented> currentLineComments =
                comments.GetIndentedComments(line);

            // GetIndentedComments can return null for a line without comments, so an empty list is
            // passed instead.
            mWindow.ShowLineComments(
                line,
                commentId,
                currentLineComments ?? new List<CodeReviewCommentIndented>(),
                GetCurrentSEID());
        }

        /// <summary>
        /// Opens an empty draft thread on a line. The draft is built only in memory and is saved to
        /// the server only later, through EditComment.
        /// </summary>
        void ICodeReviewIconsBarListener.NewCommentClicked(int line)
        {
            mCodeReviewState.CurrentLine = line;

            List<CodeReviewCommentIndented> comments = NewCodeReviewComment.Create(
                mReviewId,
                mCodeReviewState.CurrentRevisionId,
                mCodeReviewState.CurrentChangesetId,
                line,
                GetCurrentSEID());

            // Passes -1 as commentId because the draft has no server id yet.
            mWindow.ShowLineComments(
                line,
                -1,
                comments,
                GetCurrentSEID());

            // mCommentsView must already be set through SetCommentsView, or this call fails.
            mCommentsView.FocusTextView(-1);

            // Records the time of the new-comment action as a help event. ShowHelpForCodeReview
            // below may use it to pick what to show.
            mEvents.AddGuiEvent(
                "codereview-new-comment", DateTime.Now);

            ShowHelpForCodeReview(false);
        }

        /// <summary>
        /// Posts a general conversation comment and reloads all comments in the same worker call,
        /// so the conversation is redrawn from server data. The caller's own progress controls are
        /// used, not mProgressControls.
        /// </summary>
        void IConversationCommentOperations.AddComment(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            TrackFeatureUseEvent.For(mRepSpec, "add code review conversation comment");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SavingComment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.CreateComment(mRepSpec, mReviewId,
                        NewCodeReviewComment.CreateNewConversationComment(comment));

                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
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

                    // The caller's success callback runs only when both the save and the reload
                    // succeeded.
                    onSuccessOperationDelegate.Invoke();
                });
        }

        /// <summary>
        /// Same flow as AddComment, but the new comment is created as a reply to parentComment.
        /// </summary>
        void IConversationCommentOperations.AddReplyComment(
            string comment,
            CodeReviewCommentInfo parentComment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                mRepSpec, "reply code review comment from conversation");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SavingComment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.CreateComment(mRepSpec, mReviewId,
                        NewCodeReviewComment.CreateNewReplyComment(
                            comment, parentComment));

                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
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

                    onSuccessOperationDelegate.Invoke();
                });
        }

        /// <summary>
        /// Shares EditComment with the review-changes panel and differs only in the tracked feature
        /// name.
        /// </summary>
        void IConversationCommentOperations.Edit(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            TrackFeatureUseEvent.For(
                mRepSpec, "edit code review comment from conversation");

            EditComment(comment, progressControls);
        }

        /// <summary>
        /// Asks for confirmation first; declining returns before anything is tracked or deleted.
        /// </summary>
        void IConversationCommentOperations.Delete(CodeReviewCommentInfo comment)
        {
            if (!mGuiMessage.ShowQuestion(
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteDialogTitlePlural),
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteCommentQuestion),
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteButton)))
            {
                return;
            }

            TrackFeatureUseEvent.For(
                mRepSpec, "delete code review comment from conversation");

            // Passes null progress controls, so DeleteComment falls back to mProgressControls.
            DeleteComment(comment, null);
        }

        /// <summary>
        /// Adds an in-memory reply draft to a line's thread. Nothing is sent to the server here;
        /// the window only redraws that thread with the draft from NewCodeReviewComment.Reply.
        /// </summary>
        void IReviewCommentOperations.AddReply(
            long parentId,
            CodeReviewCommentType type,
            int line)
        {
            LineIndexedCodeReviewComments comments;
            if (!GetCommentsByRevision().TryGetValue(
                    mCodeReviewState.CurrentRevisionId, out comments))
            {
                // Without comments for the current revision there is no thread to reply to, so the
                // request is ignored.
                return;
            }

            TrackFeatureUseEvent.For(
                mRepSpec, "reply code review comment from review changes");

            List<CodeReviewCommentIndented> threadComments =
                NewCodeReviewComment.Reply(
                    mReviewId,
                    mCodeReviewState.CurrentRevisionId,
                    mCodeReviewState.CurrentChangesetId,
                    parentId,
                    type,
                    line,
                    GetCurrentSEID(),
                    comments.GetComments(line));

            mWindow.UpdateCurrentLineComments(threadComments);
        }

        void IReviewCommentOperations.Delete(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            TrackFeatureUseEvent.For(
                mRepSpec, "delete code review comment from review changes");

            DeleteComment(comment, progressControls);
        }

        void IReviewCommentOperations.Edit(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            TrackFeatureUseEvent.For(
                mRepSpec, "edit code review comment from review changes");

            EditComment(comment, progressControls);
        }

        /// <summary>
        /// Must be called before NewCommentClicked, which focuses the text view through this
        /// reference.
        /// </summary>
        void IReviewChangesPanelOperations.SetCommentsView(
            MergeRequest.ReviewChanges.Comments.CommentViewOperations.ICommentsView commentsView)
        {
            mCommentsView = commentsView;
        }

        /// <summary>
        /// Returns true only for a review on a branch, in the same repository, whose object id
        /// equals workingBrId. Example: a review on branch 42 of repository R gives true for (R,
        /// 42), and false for (R, 7), for another repository, or whenever the review is on a
        /// changeset.
        /// </summary>
        bool IReviewChangesPanelOperations.NeedsToBeUpdated(
            RepositorySpec repSpec,
            long workingBrId)
        {
            if (mRepObject is ChangesetInfo)
                return false;

            if (!mRepSpec.Equals(repSpec))
                return false;

            if (mRepObject.Id != workingBrId)
                return false;

            return true;
        }

        /// <summary>
        /// Fetches all comments again and redraws only the summary, pending counts and
        /// conversation; the icons bar is not redrawn here.
        /// </summary>
        void IReviewChangesPanelOperations.LoadComments()
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.GettingReviewComments));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateReviewComments();
                });
        }

        /// <summary>
        /// Entry point when the diff selection changes. Entries that cannot be commented hide the
        /// icons bar and show the reason. Otherwise the bar is shown and the comments of the
        /// entry's revision are displayed.
        /// </summary>
        void IUpdateReviewCommentsOperations.UpdateReviewComments(DiffViewEntry entry)
        {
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
            long revisionId, int commentLineToSelect, long commentIdToSelect)
        {
            UpdateCommentsForRevision(revisionId, commentLineToSelect, commentIdToSelect);
        }

        /// <summary>
        /// Reload variant: DoLoadReview also fetches ReviewInfo for the review status and refreshes
        /// the code reviews list.
        /// </summary>
        void ReloadReview()
        {
            DoLoadReview(false);
        }

        /// <summary>
        /// Loads reviewers, the current user, optional review info, the email trigger flag, the
        /// subscription and all comments in one worker call, then redraws every panel. The user
        /// list for the reviewer picker loads in a separate, parallel call.
        /// </summary>
        void DoLoadReview(bool bIsFirstLoad)
        {
            ReviewInfo reviewInfo = null;

            bool isCodeReviewTriggerEnabled = false;
            ObjectSubscriptionInfo reviewSubscriptionInfo = null;

            string progressText = PlasticLocalization.GetString(
                PlasticLocalization.Name.GettingReviewers);

            // Runs in its own waiter and does not block this load; its failure is only logged.
            AsyncLoadAllAvailableUsers();

            mProgressControls.ShowProgress(progressText);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // mReviewers is replaced on the worker thread and read by the after delegate
                    // and by later UI actions.
                    mReviewers = BuildReviewers.From(
                        mRepSpec.Server,
                        mOwner,
                        Plastic.API.GetReviewers(mRepSpec, mReviewId));

                    // The current user is resolved once and cached for the object's lifetime.
                    if (mCurrentUser == null)
                        mCurrentUser = Plastic.API.GetCurrentUser(mRepSpec.Server);

                    if (!bIsFirstLoad)
                        reviewInfo = Plastic.API.GetReview(mRepSpec, mReviewId);

                    isCodeReviewTriggerEnabled =
                        Plastic.API.IsCodeReviewEmailTriggerEnabled(mRepSpec);

                    // If the current user could not be resolved, the subscription lookup gets a
                    // null user.
                    reviewSubscriptionInfo =
                        Plastic.API.GetObjectSubscription(
                            mRepSpec,
                            ObjectType.CodeReview,
                            mReviewId,
                            mCurrentUser == null ? null : mCurrentUser.User);

                    // Switched before the comments load so that the progress delegate, when it
                    // runs, shows the comments message instead of the reviewers one.
                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.GettingReviewComments);

                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWindow.SetReviewers(mReviewers);

                    // The subscription panel is visible on a cloud server even when the email
                    // trigger is disabled.
                    mWindow.SetEmailSubscriptionStatusPanelVisibility(
                        CloudServer.IsCloudServer(mRepSpec.Server)
                        || isCodeReviewTriggerEnabled);

                    mWindow.SetSubscriptionStatus(new SubscriptionStatus(
                        isCodeReviewTriggerEnabled, reviewSubscriptionInfo));

                    // Finds the current user among the reviewers. If the user is not a reviewer,
                    // the status panel gets null instead of a status.
                    Reviewer currentReviewer = mReviewers.FirstOrDefault(
                        delegate(Reviewer reviewer)
                        {
                            return reviewer.Info.Reviewer.Equals(GetCurrentSEID());
                        });

                    mWindow.SetCurrentReviewerStatus(
                        currentReviewer == null ?
                        null : (CodeReviewStatus?) currentReviewer.Info.Status);

                    // Runs before the item paths are filled, so the conversation is drawn first
                    // and its paths are redrawn later.
                    UpdateReviewComments();

                    FillConversationCommentItemPathsIfNeeded();

                    // reviewInfo is null on the first load, so the review status is set only on
                    // reloads.
                    if (reviewInfo != null)
                        mWindow.SetReviewStatus(reviewInfo.StatusId);

                    if (!bIsFirstLoad)
                        mCodeReviewsViewRefresher.Refresh();
                },
                /*progressDelegate*/ delegate
                {
                    mProgressControls.ShowProgress(progressText);
                });
        }

        /// <summary>
        /// Fills the reviewer picker with every user on the server. The empty string is passed
        /// unchanged to GetUsers. On failure it only logs, so the window keeps whatever list it
        /// had.
        /// </summary>
        void AsyncLoadAllAvailableUsers()
        {
            SecurityMember[] allAvailableUsers = null;

            IThreadWaiter loadAllAvailableUsersWaiter = ThreadWaiter.GetWaiter();
            loadAllAvailableUsersWaiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    allAvailableUsers = Plastic.API.GetUsers(mRepSpec.Server, string.Empty);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (loadAllAvailableUsersWaiter.Exception != null)
                    {
                        ExceptionsHandler.LogException(
                            "AsyncLoadAllAvailableUsers",
                            loadAllAvailableUsersWaiter.Exception);

                        return;
                    }

                    mWindow.SetAllAvailableUsers(allAvailableUsers);
                });
        }

        /// <summary>
        /// Shows context help based on the comment summary, the current user and the ids of all
        /// reviewers. GetCommentSummaryData is null until comments have loaded once.
        /// </summary>
        void ShowHelpForCodeReview(bool bFromHelpButton)
        {
            ShowHelp.ForCodeReview(
                mEvents,
                mGuiHelp,
                GetCommentSummaryData(),
                GetCurrentSEID(),
                mReviewers.Select(
                    delegate (Reviewer reviewer)
                    {
                        return reviewer.Info.Reviewer;
                    }),
                mHelpPanel,
                bFromHelpButton);
        }

        /// <summary>
        /// Runs on a worker thread. It makes one server fetch and builds three views from it:
        /// summary, per-revision line index and conversation list. Each is published separately
        /// under mLock. Exceptions propagate to the calling waiter.
        /// </summary>
        void LoadReviewComments(
            RepositorySpec repSpec, RepObjectInfo repObject, long reviewId)
        {
            IList comments = Plastic.API.GetReviewComments(repSpec, reviewId);

            SetCommentSummaryData(BuildCommentSummaryData.From(repSpec, comments));
            SetCommentsByRevision(BuildCommentsByRevision(comments));
            SetConversationComments(BuildConversationComments.FromList(
                repSpec, repObject, comments, mGetDifferences));
        }

        /// <summary>
        /// Runs on the UI thread after a load. The pending counts are computed for the current
        /// user's SEID, which is null if the user was not resolved.
        /// </summary>
        void UpdateReviewComments()
        {
            CommentSummaryData data = GetCommentSummaryData();

            mWindow.ShowCommentSummary(data);

            mWindow.SetPendingComments(
                data.GetNumOfPendingChanges(GetCurrentSEID()),
                data.GetNumOfPendingQuestions(GetCurrentSEID()));

            mWindow.ShowConversation(GetConversationComments(), mCurrentUser);
        }

        /// <summary>
        /// Fills missing item paths of the conversation comments in place on a worker thread, then
        /// asks the window to redraw them. When every path is already set, it returns without
        /// starting a thread.
        /// </summary>
        void FillConversationCommentItemPathsIfNeeded()
        {
            if (AreConversationCommentItemPathsFilled(GetConversationComments()))
                return;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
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
        /// Saves a comment, then reloads all comments. A comment with Id -1 has never been stored,
        /// so it is created; any other id is updated. Null progress controls fall back to
        /// mProgressControls.
        /// </summary>
        void EditComment(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            progressControls = progressControls ?? mProgressControls;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SavingComment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    if (comment.Id == -1)
                    {
                        Plastic.API.CreateComment(mRepSpec, mReviewId, comment);
                    }
                    else
                    {
                        Plastic.API.UpdateComment(mRepSpec, mReviewId, comment);
                    }

                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        // A server that cannot handle the new code review format gets a specific
                        // upgrade message instead of the raw exception.
                        if (ExceptionsHandler.IsNewCodeReviewVersionIncompatibility(
                                waiter.Exception))
                        {
                            ExceptionsHandler.HandleError(
                                PlasticLocalization.GetString(
                                    PlasticLocalization.Name.UpgradeServerForNewCodeReviewError));
                            return;
                        }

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
                        mWindow,
                        GetCommentsByRevision(),
                        mCodeReviewState.CurrentRevisionId,
                        line);
                });
        }

        /// <summary>
        /// Deletes a comment and redraws what is visible. A comment with Id -1 exists only in the
        /// window, so it is discarded by redrawing the line from the cached, server-side comments
        /// without contacting the server.
        /// </summary>
        void DeleteComment(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls)
        {
            // The line is read before deletion because the after delegate compares it with the
            // current line.
            int targetLine = CodeReviewCommentLocationSpec.GetLine(comment);

            //new comments are not yet in the server so you can only delete them in the
            //UI
            if (comment.Id == -1)
            {
                UpdateCurrentLineComments(
                    mWindow,
                    GetCommentsByRevision(),
                    mCodeReviewState.CurrentRevisionId,
                    targetLine);
                return;
            }

            progressControls = progressControls ?? mProgressControls;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingComment));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.DeleteComment(mRepSpec, comment.Id);

                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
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

                    // When the deleted comment's line is not the selected one, the icons are
                    // redrawn with no selection (-1, -1), which ends with ShowNoCommentsToShow.
                    if (targetLine != mCodeReviewState.CurrentLine)
                    {
                        UpdateRevisionComments(
                            mWindow,
                            GetCommentsByRevision(),
                            mCodeReviewState.CurrentRevisionId,
                            -1, -1);
                        return;
                    }

                    UpdateCurrentLineComments(
                        mWindow,
                        GetCommentsByRevision(),
                        mCodeReviewState.CurrentRevisionId,
                        targetLine);
                });
        }

        /// <summary>
        /// Redraws the icons of one revision. An empty cache means the review has no file comments
        /// at all, while a missing key means this file has none. A comment is selected only when
        /// both the line and the id are given.
        /// </summary>
        void UpdateRevisionComments(
            ICodeReviewWindow codeReviewWindow,
            Dictionary<long, LineIndexedCodeReviewComments> commentsByRevision,
            long revisionId,
            int commentLineToSelect,
            long commentIdToSelect)
        {
            if (commentsByRevision.Count == 0)
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoComments();
                return;
            }

            LineIndexedCodeReviewComments comments;
            if (!commentsByRevision.TryGetValue(
                    revisionId, out comments))
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoCommentsForFile();
                return;
            }

            LineIndexedCodeReviewIcons icons =
                GetCodeReviewIcons.From(comments);

            codeReviewWindow.ShowIcons(icons);

            if (commentLineToSelect != -1 && commentIdToSelect != -1)
            {
                codeReviewWindow.SelectComment(
                    commentLineToSelect, commentIdToSelect);
                return;
            }

            codeReviewWindow.ShowNoCommentsToShow();
        }

        /// <summary>
        /// Switches the displayed revision. It uses the cached comments when they are loaded;
        /// otherwise it fetches them and then also redraws the summary, conversation and help.
        /// </summary>
        void UpdateCommentsForRevision(
            long revisionId, int commentLineToSelect, long commentIdToSelect)
        {
            // Selecting the revision already shown does nothing, including any requested comment
            // selection.
            if (mCodeReviewState.CurrentRevisionId == revisionId)
                return;

            mCodeReviewState.CurrentRevisionId = revisionId;
            // A new revision starts with no selected line, so later edits and deletes do not
            // redraw a line of the previous file.
            mCodeReviewState.CurrentLine = -1;

            if (GetCommentsByRevision() != null)
            {
                UpdateRevisionComments(
                    mWindow,
                    GetCommentsByRevision(),
                    revisionId,
                    commentLineToSelect,
                    commentIdToSelect);
                return;
            }

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.GettingReviewComments));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    LoadReviewComments(mRepSpec, mRepObject, mReviewId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateReviewComments();

                    UpdateRevisionComments(
                        mWindow,
                        GetCommentsByRevision(),
                        revisionId,
                        commentLineToSelect,
                        commentIdToSelect);

                    ShowHelpForCodeReview(false);
                });
        }

        /// <summary>
        /// True when every comment attached to a revision has an item path. Comments with
        /// RevisionId -1 need none, and an empty list counts as filled.
        /// </summary>
        static bool AreConversationCommentItemPathsFilled(
            List<ConversationComment> comments)
        {
            foreach (ConversationComment comment in comments)
            {
                if (comment.Info.RevisionId == -1)
                    continue;

                if (string.IsNullOrEmpty(comment.ItemPath))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Like UpdateRevisionComments, but it also marks the icon at the given line as selected
        /// and shows that line's thread. It is used after edits and deletes that touch the line on
        /// screen.
        /// </summary>
        static void UpdateCurrentLineComments(
            ICodeReviewWindow codeReviewWindow,
            Dictionary<long, LineIndexedCodeReviewComments> commentsByRevision,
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
            if (!commentsByRevision.TryGetValue(
                    revisionId, out comments))
            {
                codeReviewWindow.CleanIcons();
                codeReviewWindow.ShowNoCommentsForFile();
                return;
            }

            LineIndexedCodeReviewIcons icons =
                GetCodeReviewIcons.From(comments);

            codeReviewWindow.ShowIcons(icons);
            codeReviewWindow.SetIconAsSelected(line);

            List<CodeReviewCommentIndented> currentLineComments =
                comments.GetIndentedComments(line);

            // A null thread means the line has no comments left, for example after deleting its
            // last one.
            if (currentLineComments == null)
            {
                codeReviewWindow.ShowNoCommentsToShow();
                return;
            }

            codeReviewWindow.UpdateCurrentLineComments(currentLineComments);
        }

        /// <summary>
        /// Groups comments by revision and indexes them by line. Example: revision ids 5, 5, 8 and
        /// -1 give two keys, 5 with two comments and 8 with one. It never returns null, so after
        /// any load the null checks on the cache read as "loaded".
        /// </summary>
        static Dictionary<long, LineIndexedCodeReviewComments> BuildCommentsByRevision(
            IList comments)
        {
            Dictionary<long, LineIndexedCodeReviewComments> result =
                new Dictionary<long, LineIndexedCodeReviewComments>();

            if (comments == null || comments.Count == 0)
                return result;

            foreach (CodeReviewCommentInfo comment in comments)
            {
                // Comments with RevisionId -1 are not attached to a file revision. They still
                // count in the summary and conversation, but get no line icons.
                if (comment.RevisionId == -1)
                    continue;

                LineIndexedCodeReviewComments lineComments;
                if (!result.TryGetValue(comment.RevisionId, out lineComments))
                {
                    lineComments = new LineIndexedCodeReviewComments();
                    result.Add(comment.RevisionId, lineComments);
                }

                lineComments.Add(comment);
            }

            return result;
        }

        /// <summary>
        /// CommentsSupported is the only value that allows commenting; each other value maps to its
        /// own localized message.
        /// </summary>
        enum UnsupportedCommentsReason
        {
            CommentsSupported,
            XlinkedRepo,
            DifferentRepos,
            NotSupportedFileType
        };

        /// <summary>
        /// Compares by SEID against the reviewers from the last load.
        /// </summary>
        bool ContainsReviewer(SEID user)
        {
            return mReviewers.Any(
                delegate(Reviewer reviewer)
                {
                    return reviewer.Info.Reviewer.Equals(user);
                });
        }

        /// <summary>
        /// Null until DoLoadReview has resolved the current user, or when that lookup returned
        /// null.
        /// </summary>
        SEID GetCurrentSEID()
        {
            if (mCurrentUser == null)
                return null;

            return mCurrentUser.User;
        }

        /// <summary>
        /// This lock and the ones below guard only the swap of the references. Each object is fully
        /// built by LoadReviewComments before it is published.
        /// </summary>
        CommentSummaryData GetCommentSummaryData()
        {
            lock (mLock)
            {
                return mCommentSummaryData;
            }
        }

        void SetCommentSummaryData(CommentSummaryData commentSummaryData)
        {
            lock (mLock)
            {
                mCommentSummaryData = commentSummaryData;
            }
        }

        Dictionary<long, LineIndexedCodeReviewComments> GetCommentsByRevision()
        {
            lock (mLock)
            {
                return mCommentsByRevision;
            }
        }

        void SetCommentsByRevision(
            Dictionary<long, LineIndexedCodeReviewComments> commentsByRevision)
        {
            lock (mLock)
            {
                mCommentsByRevision = commentsByRevision;
            }
        }

        List<ConversationComment> GetConversationComments()
        {
            lock (mLock)
            {
                return mConversationComments;
            }
        }

        void SetConversationComments (List<ConversationComment> conversationComments)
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

            // A line of -1 means no pending selection, so the text box is left alone.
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

        /// <summary>
        /// The checks run in order, so an entry with an xlink reports XlinkedRepo even when it is
        /// in the same repository. The file-type check is made only for entries of this review's
        /// repository.
        /// </summary>
        UnsupportedCommentsReason GetNoReviewCommentsSupportedReason(
           DiffViewEntry entry)
        {
            if (entry.HasAnyXlinkEntry())
                return UnsupportedCommentsReason.XlinkedRepo;

            if (!mRepSpec.Equals(entry.RepSpec))
                return UnsupportedCommentsReason.DifferentRepos;

            if (GetDiffViewerType.IsCommentsSupportedType(
                    entry, mPreviewGeneratorFactory))
                return UnsupportedCommentsReason.CommentsSupported;

            return UnsupportedCommentsReason.NotSupportedFileType;
        }

        /// <summary>
        /// CommentsSupported has no case and yields an empty string.
        /// </summary>
        string GetNoReviewCommentsSupportedReasonString(DiffViewEntry entry)
        {
            switch (GetNoReviewCommentsSupportedReason(entry))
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

            return string.Empty;
        }

        void ShowCodeReviewIconsBar(ICodeReviewWindow view)
        {
            view.ShowIconsBar();
        }

        void HideCodeReviewIconsBar(ICodeReviewWindow view)
        {
            view.HideIconsBar();
        }

        bool IsWindows()
        {
            return false;
        }

        /// <summary>
        /// Shared by the worker delegates, which publish comment caches, and the UI thread, which
        /// reads them.
        /// </summary>
        object mLock = new object();

        /// <summary>
        /// Starts empty so that ContainsReviewer and ShowHelpForCodeReview work before the first
        /// load completes.
        /// </summary>
        List<Reviewer> mReviewers = new List<Reviewer>();

        /// <summary>
        /// Null until the first LoadReviewComments completes; several methods use null to mean "not
        /// loaded yet".
        /// </summary>
        Dictionary<long, LineIndexedCodeReviewComments> mCommentsByRevision;
        CommentSummaryData mCommentSummaryData;
        List<ConversationComment> mConversationComments;

        RepositorySpec mRepSpec;
        RepObjectInfo mRepObject;
        long mReviewId;
        SEID mOwner;

        ShowHelp.IHelpPanel mHelpPanel;
        GuiHelp mGuiHelp = GuiHelp.ForPlastic();
        /// <summary>
        /// Resolved once in DoLoadReview and never cleared; SubscribeCurrentUser and
        /// UnsubscribeCurrentUser dereference it.
        /// </summary>
        ResolvedUser mCurrentUser;

        /// <summary>
        /// Shared with other panels: the revision and line on screen, plus a pending comment
        /// selection consumed by UpdateCommentsForEntry.
        /// </summary>
        CodeReviewState mCodeReviewState;
        OpenedCodeReviewWindows.IRefreshableCodeReviewWindow mRefreshReviewBranchPanel;
        IRefreshableView mCodeReviewsViewRefresher;
        /// <summary>
        /// Assigned only through SetCommentsView.
        /// </summary>
        MergeRequest.ReviewChanges.Comments.CommentViewOperations.ICommentsView mCommentsView;

        readonly ICodeReviewWindow mWindow;
        readonly GuiHelpEvents mEvents;
        readonly IPreviewGeneratorFactory mPreviewGeneratorFactory;
        readonly IGetDifferences mGetDifferences;
        readonly IProgressControls mProgressControls;
        readonly IGuiMessage mGuiMessage;
    }
}
