/*
 * Finds the workspace items that differ from the repository head and applies those incoming
 * changes. Execute makes a new UpdateProgress and computes the out-of-date items while holding a
 * reader lock on the workspace tree. If the run was canceled it returns null; otherwise it passes
 * the items, grouped by mount, and the file conflicts to an OutOfDateUpdate that downloads through
 * the workspace tree handler and runs partial-update triggers. The static methods let callers
 * compute from freshly loaded trees or from trees they already hold. Both routes go through
 * DoCalculateOutOfDateItems and log the elapsed milliseconds.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.BaseCommands.Triggers;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Tree;
using Codice.Client.Commands.Tree;
using Codice.Client.GameUI.Trees;
using Codice.Client.GameUI.Update;
using Codice.CM.Common;
using Codice.CM.Common.Partial;
using Codice.CM.Common.Tree;
using Codice.CM.Common.Update.Partial;
using Codice.LogWrapper;

namespace GluonGui.WorkspaceWindow.Views
{
    public class OutOfDateUpdater
    {
        /// <summary>
        /// Returns the object made by the latest Execute call: it is null before the first call and
        /// is replaced on each call.
        /// </summary>
        public UpdateProgress Progress { get { return mProgress; } }

        public OutOfDateUpdater(WorkspaceInfo wkInfo, IToolLauncher xMergeLauncher)
        {
            mWkInfo = wkInfo;
            mXMergeLauncher = xMergeLauncher;
        }

        public List<OutOfDateItemsByMount> Execute()
        {
            // A new progress object on each run means cancel state and error messages from an
            // earlier run are not carried over.
            mProgress = new UpdateProgress();
            OutOfDateItems outOfDateItems = CalculateOutOfDateItems(
                mWkInfo, mProgress.ErrorMessages, GetOutOfDateCalculatorOptions.ForWorkspace(mWkInfo));
            // Cancellation during the calculation makes Execute return null rather than a list, so
            // callers must check for null.
            if (mProgress.IsCanceled)
                return null;

            // The sorter from PathHelper orders the items inside each mount group, and a new
            // MergeSolvedFileConflicts object holds the conflicts solved during this run.
            return ExecuteForItems(
                mWkInfo,
                outOfDateItems.GetOutOfDateItemsByMountList(PathHelper.GetPathSorter()),
                outOfDateItems.GetFileConflicts(),
                mProgress,
                new MergeSolvedFileConflicts(),
                mXMergeLauncher);
        }

        /// <summary>
        /// Applies an item list that was already computed. The downloader and the update both get
        /// the same updateProgress, so progress and cancel state are shared between them.
        /// </summary>
        public static List<OutOfDateItemsByMount> ExecuteForItems(
            WorkspaceInfo wkInfo,
            List<OutOfDateItemsByMount> outOfDateItems,
            List<GluonFileConflict> fileConflicts,
            UpdateProgress updateProgress,
            MergeSolvedFileConflicts solvedFileConflicts,
            IToolLauncher xMergeLauncher)
        {
            IUpdateDownloader downloader = BuildUpdateDownloader.ForWorkspace(
                wkInfo, CmConnection.Get().GetWorkspaceTreeHandler(), updateProgress);

            OutOfDateUpdate outOfDateUpdate = new OutOfDateUpdate(
                wkInfo,
                downloader,
                new PartialUpdateTriggerRunner(),
                updateProgress,
                solvedFileConflicts,
                xMergeLauncher);

            // Conflicts are merged with the repository side as the incoming contributor.
            return outOfDateUpdate.Run(
                outOfDateItems, fileConflicts, MergeContributorType.Incoming);
        }

        public static OutOfDateItems CalculateOutOfDateItems(
            WorkspaceInfo wkInfo,
            List<ErrorMessage> errorMessages,
            OutOfDateCalculator.Options options)
        {
            // Ticks are in milliseconds and are used only by the log call in finally, so the time
            // is logged even when the calculation throws.
            int start = System.Environment.TickCount;
            // The head tree is loaded before the reader lock is taken, so the lock covers only the
            // reads of the changed and local trees and the calculation itself.
            GameUITreeContent headTree = TreeLoader.GetHeadTree(wkInfo);

            IWorkspaceTreeHandler wkTreeHandler = CmConnection.Get().GetWorkspaceTreeHandler();
            // The lock is held across both tree reads and the calculation, and the finally block
            // releases it even if any of them throws.
            wkTreeHandler.AcquireReaderLock(wkInfo);
            try
            {
                TreeChangedNode changedTree = WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo);
                TreeNode localTree = LocalTreeLoader.GetLocalTree(wkInfo);

                // The result does not expose this collector to the caller;
                // CalculateOutOfDateItemsWithTrees takes one from the caller instead.
                OutOfDateCalculator.InvolvedChangedItems involvedChangedItems =
                    new OutOfDateCalculator.InvolvedChangedItems();

                return DoCalculateOutOfDateItems(
                    wkInfo, headTree.RootRepInfo.GetRepSpec(),
                    localTree, headTree.Tree, changedTree,
                    errorMessages,
                    involvedChangedItems,
                    options);
            }
            finally
            {
                wkTreeHandler.ReleaseReaderLock(wkInfo);
                mLog.DebugFormat("OutOfDateUpdater.CalculateOutOfDateItems in {0} ms",
                    System.Environment.TickCount - start);
            }
        }

        /// <summary>
        /// Runs the same calculation on trees the caller supplies. It takes no reader lock and
        /// loads no trees itself.
        /// </summary>
        public static OutOfDateItems CalculateOutOfDateItemsWithTrees(
            WorkspaceInfo wkInfo,
            RepositorySpec repositorySpec,
            TreeNode localTree,
            TreeNode serverTree,
            TreeChangedNode changedTree,
            List<ErrorMessage> errorMessages,
            OutOfDateCalculator.InvolvedChangedItems involvedChangedItems,
            OutOfDateCalculator.Options options)
        {
            int start = System.Environment.TickCount;

            OutOfDateItems result = DoCalculateOutOfDateItems(
                wkInfo,
                repositorySpec,
                localTree,
                serverTree,
                changedTree,
                errorMessages,
                involvedChangedItems,
                options);

            mLog.DebugFormat("OutOfDateUpdater.CalculateOutOfDateItems in {0} ms",
                System.Environment.TickCount - start);
            return result;
        }

        static OutOfDateItems DoCalculateOutOfDateItems(
            WorkspaceInfo wkInfo,
            RepositorySpec repositorySpec,
            TreeNode localTree,
            TreeNode serverTree,
            TreeChangedNode changedTree,
            List<ErrorMessage> errorMessages,
            OutOfDateCalculator.InvolvedChangedItems involvedChangedItems,
            OutOfDateCalculator.Options options)
        {
            // The fully checked directories are recalculated from the workspace mode on every call
            // and are not cached.
            List<FullyCheckedDirectory> fullyCheckedDirs = PartialUpdateCmdImpl.
                CalculateFullyCheckedDirsBasedOnWkMode(wkInfo);

            return OutOfDateCalculator.CalculateOutOfDateItems(
                wkInfo.ClientPath, repositorySpec,
                localTree, serverTree, changedTree,
                fullyCheckedDirs,
                errorMessages, involvedChangedItems,
                options,
                PathHelper.GetPathComparison(),
                PathHelper.GetPathSorter());
        }

        UpdateProgress mProgress;

        readonly WorkspaceInfo mWkInfo;
        readonly IToolLauncher mXMergeLauncher;

        /// <summary>
        /// One static logger, shared by the instance and static methods, writes the timing lines.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("Update");
    }
}
