/*
 * Menu actions for an annotated line: diffing its branch or changeset, re-annotating the file at
 * the parent revision or at the parent of the line's changeset, and deciding when those menu items
 * are enabled. Each action makes its server calls in the work delegate of a ThreadWaiter and
 * passes results out through captured locals. The completion delegate then returns early through
 * HasOperationSucceeded if an exception was recorded, and otherwise hands the result to a diff
 * launcher or the annotate view.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using static Codice.Client.Common.GuiMessage;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.CM.SemanticMerge;

using PlasticGui.WorkspaceWindow.QueryViews.Branches;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public static class AnnotateMenuOperations
    {
        /// <summary>
        /// Looks up the BranchInfo for the line's branch and opens branch diffs for it; nothing is
        /// launched if the lookup threw.
        /// </summary>
        public static void DiffBranch(
            IAnnotateDiffLauncher diffLauncher,
            RepositorySpec repSpec,
            AnnotatedLine annotatedLine,
            IRefreshView refreshView)
        {
            BranchInfo branchInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Any leading "br:" is stripped before the name is passed to the branch
                    // lookup; a name without it is passed unchanged.
                    branchInfo = Plastic.API.GetBranchInfo(repSpec,
                        AnnotateBranchName.RemovePrefix(annotatedLine.Branch));
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (!HasOperationSucceeded(waiter))
                        return;

                    diffLauncher.LaunchBranchDiffs(repSpec, branchInfo, refreshView);
                });
        }

        /// <summary>
        /// Same flow as DiffBranch, but resolves the changeset that last changed the line by its
        /// numeric id.
        /// </summary>
        public static void DiffChangeset(
            IAnnotateDiffLauncher diffLauncher,
            RepositorySpec repSpec,
            AnnotatedLine annotatedLine,
            IRefreshView refreshView)
        {
            ChangesetInfo changesetInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    changesetInfo = Plastic.API.GetChangesetInfoFromId(
                        repSpec, annotatedLine.AnnotateInfo.Rev.Changeset);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (!HasOperationSucceeded(waiter))
                        return;

                    diffLauncher.LaunchChangesetDiffs(repSpec, changesetInfo, refreshView);
                });
        }

        /// <summary>
        /// Re-annotates the same path at the revision that precedes viewParams.RevInfo, or shows an
        /// informative message when the lookup returns null because there is no earlier revision.
        /// </summary>
        public static void AnnotateParentRevision(
            AnnotateViewOperations.IAnnotateView annotateView,
            AnnotateViewParams viewParams,
            IGuiMessage guiMessage)
        {
            RevisionInfo parentRevision = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    parentRevision = Plastic.API.GetParentRevision(
                        viewParams.RepSpec, viewParams.RevInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (!HasOperationSucceeded(waiter))
                        return;

                    if (parentRevision == null)
                    {
                        guiMessage.ShowMessage(
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.AnnotateDialogTitle),
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.AnnotateNoPreviousRevision),
                            GuiMessageType.Informative);

                        return;
                    }

                    // The new params keep the repository and repository path but carry a null
                    // local path.
                    AnnotateViewParams annotateParentRevisionParams =
                        new AnnotateViewParams(
                            viewParams.RepSpec, parentRevision, viewParams.CmPath, null);

                    // True is the bAddRevToHistory argument of IAnnotateView.Refresh, asking that
                    // this revision be recorded in navigation history.
                    annotateView.Refresh(annotateParentRevisionParams, true);
                });
        }

        /// <summary>
        /// Finds the changeset before the one that last changed the clicked line, then the revision
        /// of the same item (matched by ItemId) at that changeset, and annotates it. For example, a
        /// line from cs:120 whose parent is cs:118 annotates the item as it was at 118; if the item
        /// had no revision there, a message naming 118 is shown instead.
        /// </summary>
        public static void AnnotateParentChangeset(
            AnnotateViewOperations.IAnnotateView annotateView,
            AnnotateViewParams viewParams,
            AnnotatedLine annotatedLine,
            IGuiMessage guiMessage)
        {
            // Declared outside the delegates so the completion step can read them; parentChangeset
            // also feeds the not-found message.
            long parentChangeset = 0;
            RevisionInfo revisionOnChangeset = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    parentChangeset = Plastic.API.GetParentChangeset(viewParams.RepSpec,
                        annotatedLine.AnnotateInfo.Rev.Changeset);

                    revisionOnChangeset = Plastic.API.GetRevisionAtChangeset(
                        viewParams.RepSpec, viewParams.RevInfo.ItemId, parentChangeset);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (!HasOperationSucceeded(waiter))
                        return;

                    if (revisionOnChangeset == null)
                    {
                        guiMessage.ShowMessage(
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.AnnotateDialogTitle),
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.AnnotateCantFindRevisionAtChangeset,
                                parentChangeset),
                            GuiMessageType.Informative);

                        return;
                    }

                    AnnotateViewParams annotateParentChangesetParams =
                        new AnnotateViewParams(
                            viewParams.RepSpec, revisionOnChangeset, viewParams.CmPath, null);

                    annotateView.Refresh(annotateParentChangesetParams, true);
                });
        }

        /// <summary>
        /// Empty text for a null line or a checked-out revision; otherwise the bare changeset
        /// number, e.g. "120".
        /// </summary>
        public static string GetChangesetName(AnnotatedLine line)
        {
            if (line == null)
                return string.Empty;

            return line.AnnotateInfo.Rev.CheckedOut ?
                string.Empty :
                line.AnnotateInfo.Rev.Changeset.ToString();
        }

        public static bool IsDiffMenuEnabled(AnnotatedLine line)
        {
            if (line == null)
                return false;

            // disable if it's a checkedout file
            return !line.AnnotateInfo.Rev.CheckedOut;
        }

        /// <summary>
        /// Same rule as IsDiffMenuEnabled: disabled for a null or checked-out line.
        /// </summary>
        public static bool IsAnnotateParentChangesetMenuEnabled(AnnotatedLine line)
        {
            if (line == null)
                return false;

            return !line.AnnotateInfo.Rev.CheckedOut;
        }

        /// <summary>
        /// Once the line is non-null, only the file name matters: the item is enabled when
        /// LanguageInfo reports its language as semantic.
        /// </summary>
        public static bool IsShowSemanticHistoryMenuEnabled(
            AnnotatedLine annotatedLine,
            string fileName)
        {
            if (annotatedLine == null)
                return false;

            return LanguageInfo.IsSemantic(fileName);
        }

        /// <summary>
        /// Shows the waiter's recorded exception to the user and returns false so the caller skips
        /// its follow-up action.
        /// </summary>
        static bool HasOperationSucceeded(IThreadWaiter waiter)
        {
            if (waiter.Exception == null)
                return true;

            ExceptionsHandler.DisplayException(waiter.Exception);
            return false;
        }
    }
}
