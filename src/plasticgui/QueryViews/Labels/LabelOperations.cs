/*
 * Runs the label commands of the labels and branch explorer views: create, apply to workspace,
 * switch, merge from or to, create a branch from a label, rename and delete. Each long operation
 * shows progress and does its server work inside a ThreadWaiter delegate. The completion delegate
 * then hides progress and either displays the exception and stops, or refreshes the affected
 * views. Switching goes through one SwitchController, built lazily from the constructor's
 * dependencies and reused afterwards, while mViewType decides which other view create and rename
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Utils;

using PlasticGui.WorkspaceWindow.IssueTrackers;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.Update;
using static PlasticGui.SwitchAndShelve;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    public class LabelOperations
    {
        /// <summary>
        /// Only stores dependencies; most of them are kept solely to build the SwitchController on
        /// first use.
        /// </summary>
        public LabelOperations(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IMergeViewLauncher mergeViewLauncher,
            IQueryRefreshableView currentView,
            ViewType viewType,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            IApplyShelveReport applyShelveReport,
            SwitchController.IContinueWithPendingChangesQuestionerBuilder continueWithPendingChangesQuestionerBuilder,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IApplyShelveWithConflictsQuestionerBuilder applyShelveWithConflictsQuestionerBuilder,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog
            )
        {
            mWkInfo = wkInfo;
            mWorkspaceWindow = workspaceWindow;
            mMergeViewLauncher = mergeViewLauncher;
            mCurrentView = currentView;
            mProgressControls = progressControls;
            mViewType = viewType;
            mUpdateReport = updateReport;
            mApplyShelveReport = applyShelveReport;
            mContinueWithPendingChangesQuestionerBuilder = continueWithPendingChangesQuestionerBuilder;
            mShelvePendingChangesQuestionerBuilder = shelvePendingChangesQuestionerBuilder;
            mApplyShelveWithConflictsQuestionerBuilder = applyShelveWithConflictsQuestionerBuilder;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mEnableSwitchAndShelveFeatureDialog = enableSwitchAndShelveFeatureDialog;
        }

        public void CreateLabel(
            LabelCreationData labelCreationData,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            // Unless the creation data carries Result true, nothing is tracked, shown or created.
            if (!labelCreationData.Result)
                return;

            TrackFeatureUseEvent.For(
                labelCreationData.RepSpec,
                "create label");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CreatingLabel,
                    labelCreationData.LabelName));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            MarkerInfo newLabel = null;
            waiter.Execute(
                delegate
                {
                    // The label is created in the main repository first; if this throws, no
                    // xlinked repository is labelled.
                    newLabel = Plastic.API.MkLabel(
                        labelCreationData.RepSpec,
                        labelCreationData.LabelName,
                        labelCreationData.ChangesetId,
                        labelCreationData.Comments);

                    // Without LabelAllXlinks only the main repository gets the label, and
                    // XlinksToLabel is ignored.
                    if (!labelCreationData.LabelAllXlinks)
                        return;

                    // The list may already have been filled during validation; it is fetched from
                    // the changeset tree only when it is still null.
                    if (labelCreationData.XlinksToLabel == null)
                    {
                        labelCreationData.XlinksToLabel = Plastic.API.GetXLinksInChangesetTree(
                            labelCreationData.RepSpec, labelCreationData.ChangesetId);
                    }

                    Plastic.API.MkLabelInAllXlinkedRepositories(
                        labelCreationData.XlinksToLabel,
                        labelCreationData.LabelName,
                        labelCreationData.Comments);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    // On any failure, including one in the xlinked repositories after the main
                    // label already exists, nothing is refreshed and no switch happens.
                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The view that started the operation is refreshed with the new label
                    // selected, then the other label view is refreshed. For example, when started
                    // from LabelsView, the branch explorer is refreshed.
                    mCurrentView.RefreshAndSelect(newLabel);

                    mWorkspaceWindow.RefreshView(
                        GetAnotherLabelRelatedView(mViewType));

                    // Switching runs only after creation has succeeded, and it uses the new
                    // MarkerInfo returned by the server.
                    if (!labelCreationData.SwitchToLabel)
                        return;

                    GetSwitchController().SwitchToLabel(
                        labelCreationData.RepSpec,
                        newLabel,
                        beforeStartingOperationDelegate,
                        endOperationDelegate);
                });
        }

        /// <summary>
        /// Asks for confirmation first; declining returns before the feature use is tracked or the
        /// server is contacted.
        /// </summary>
        public void ApplyLabelToWorkspace(
            RepositorySpec repSpec,
            MarkerInfo labelInfo)
        {
            if (!GuiMessage.ShowQuestion(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.ConfirmApplyLabelTitle),
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.ConfirmApplyLabelExplanation,
                            labelInfo.Name),
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.ApplyButton)))
            {
                return;
            }

            TrackFeatureUseEvent.For(
                repSpec, "apply label");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LabellingWorkspace,
                    labelInfo.Name));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    Plastic.API.ApplyLabelToWorkspace(
                        mWkInfo,
                        repSpec,
                        labelInfo);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Only the labels and branch explorer views are refreshed, whichever view
                    // started the operation.
                    mWorkspaceWindow.RefreshView(ViewType.LabelsView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                });
        }

        /// <summary>
        /// Delegates directly to the shared SwitchController, which is created on first use.
        /// </summary>
        public void SwitchToLabel(
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            GetSwitchController().SwitchToLabel(
                repSpec, labelInfo, beforeStartingOperationDelegate, endOperationDelegate);
        }

        public void MergeLabel(
            RepositorySpec repSpec,
            MarkerInfo labelInfo)
        {
            mMergeViewLauncher.MergeFrom(
                repSpec,
                labelInfo,
                EnumMergeType.LabelMerge,
                false);
        }

        public void MergeToLabel(
            RepositorySpec repSpec,
            MarkerInfo srcLabelInfo,
            BranchInfo dstBranchInfo)
        {
            // With no destination branch chosen, the method does nothing.
            if (dstBranchInfo == null)
                return;

            mMergeViewLauncher.MergeFromInterval(
                repSpec,
                srcLabelInfo,
                dstBranchInfo,
                EnumMergeType.LabelMergeTo,
                false);
        }

        public void CreateBranchFromLabel(
            BranchCreationData branchCreationData,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            // Like CreateLabel, does nothing unless Result is true.
            if (!branchCreationData.Result)
                return;

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CreatingBranch,
                    branchCreationData.BranchName));

            BranchInfo newBranchInfo = null;
            // Shared by the background delegate, which sets it before each step, and the third
            // waiter delegate, which shows it. This lets the progress text move from creating the
            // branch to marking the task as open.
            string progressText = string.Empty;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingBranch, 
                        branchCreationData.BranchName);

                    // The branch is created from the given changeset as a child of
                    // ParentBranchInfo.
                    newBranchInfo = Plastic.API.CreateChildBranchFromChangeset(
                        branchCreationData.RepSpec,
                        branchCreationData.ParentBranchInfo,
                        branchCreationData.ChangesetId,
                        branchCreationData.BranchName,
                        branchCreationData.Comments);

                    // With no issue tracker task attached, only the branch is created.
                    if (branchCreationData.TaskToMarkAsOpenData == null)
                        return;

                    TaskToMarkAsOpenData taskToMarkAsOpen =
                        branchCreationData.TaskToMarkAsOpenData;

                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.MarkingTaskAsOpen,
                        taskToMarkAsOpen.TaskId,
                        taskToMarkAsOpen.Extension.GetExtensionName());

                    // The call takes a list of task ids, so the single id is wrapped in a
                    // one-element list.
                    Plastic.API.MarkTaskAsOpen(
                        taskToMarkAsOpen.Extension,
                        new List<string>(new string[] { taskToMarkAsOpen.TaskId }),
                        taskToMarkAsOpen.IssueTrackerUser);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        // If marking the task fails after the branch was created, the error is
                        // shown, no views are refreshed and no switch happens.
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWorkspaceWindow.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);

                    // The switch uses the newly created branch and runs only after every
                    // background step has succeeded.
                    if (!branchCreationData.SwitchToBranch)
                        return;

                    GetSwitchController().SwitchToBranch(
                        branchCreationData.RepSpec,
                        newBranchInfo,
                        beforeStartingOperationDelegate,
                        endOperationDelegate);
                },
                delegate
                {
                    mProgressControls.ShowProgress(
                        progressText);
                });
        }

        /// <summary>
        /// Does nothing unless Result is true. Otherwise it renames the label in the background,
        /// then reselects it using the MarkerInfo returned by the server call.
        /// </summary>
        public void RenameLabel(LabelRenameData labelRenameData)
        {
            if (!labelRenameData.Result)
                return;

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.RenamingLabel,
                    labelRenameData.LabelInfo.Name));

            MarkerInfo renamedLabelInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    renamedLabelInfo = Plastic.API.RenameLabel(
                        mWkInfo,
                        labelRenameData.RepSpec,
                        labelRenameData.LabelInfo,
                        labelRenameData.NewName);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mCurrentView.RefreshAndSelect(renamedLabelInfo);

                    mWorkspaceWindow.RefreshView(
                        GetAnotherLabelRelatedView(mViewType));
                });
        }

        /// <summary>
        /// Expects repositories and labelsToDelete in matching order: labelsToDelete[i] is deleted
        /// from repositories[i], so repositories needs at least as many entries. Nothing happens if
        /// the user declines the alert.
        /// </summary>
        public void DeleteLabel(
            IList<RepositorySpec> repositories,
            IList<MarkerExtendedInfo> labelsToDelete)
        {
            if (!DeleteObjectsAlert.ShowLabelsAlert(labelsToDelete))
                return;

            // Chooses the singular or plural progress text by count and fills in the joined names
            // from GetLabelsNames.
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    labelsToDelete.Count == 1 ?
                        PlasticLocalization.Name.DeletingLabel :
                        PlasticLocalization.Name.DeletingLabels,
                    GetLabelsNames(labelsToDelete)));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // Deletions run one at a time. If one throws, the loop stops, labels after it
                    // are not attempted, and earlier deletions are not undone here.
                    for (int i = 0; i < labelsToDelete.Count; i++)
                    {
                        Plastic.API.DeleteLabel(repositories[i], labelsToDelete[i]);
                    }
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // After success, the labels and branch explorer views are refreshed regardless
                    // of mViewType.
                    mWorkspaceWindow.RefreshView(ViewType.LabelsView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                });
        }

        /// <summary>
        /// Joins the names as " name," pieces and drops the last comma. For labels a and b, the
        /// builder holds " a, b," and the method returns " a, b", keeping the leading space.
        /// </summary>
        string GetLabelsNames(IList<MarkerExtendedInfo> labelInfos)
        {
            StringBuilder labelNamesBuilder = new StringBuilder();
            foreach (MarkerExtendedInfo label in labelInfos)
            {
                labelNamesBuilder.AppendFormat(" {0},", label.Name);
            }

            // Remove last "," character
            labelNamesBuilder.Remove(labelNamesBuilder.Length - 1, 1);
            return labelNamesBuilder.ToString();
        }

        /// <summary>
        /// Builds the SwitchController on first need and returns the same instance on later calls,
        /// so every switch shares it.
        /// </summary>
        SwitchController GetSwitchController()
        {
            if (mSwitchController == null)
            {
                mSwitchController = new SwitchController(
                    mWkInfo,
                    mWorkspaceWindow,
                    mUpdateReport,
                    mApplyShelveReport,
                    mContinueWithPendingChangesQuestionerBuilder,
                    mShelvePendingChangesQuestionerBuilder,
                    mApplyShelveWithConflictsQuestionerBuilder,
                    mPendingChangesUpdater,
                    mIncomingChangesUpdater,
                    mShelvedChangesUpdater,
                    mMergeViewLauncher,
                    mEnableSwitchAndShelveFeatureDialog);
            }

            return mSwitchController;
        }

        /// <summary>
        /// Returns the other label view: BranchExplorerView for LabelsView, and LabelsView for any
        /// other type, including the branch explorer itself.
        /// </summary>
        ViewType GetAnotherLabelRelatedView(ViewType viewType)
        {
            return viewType == ViewType.LabelsView ?
                ViewType.BranchExplorerView : ViewType.LabelsView;
        }

        /// <summary>
        /// Null until GetSwitchController first runs; it is not readonly because of that lazy
        /// creation.
        /// </summary>
        SwitchController mSwitchController;

        readonly IShelvePendingChangesQuestionerBuilder
            mShelvePendingChangesQuestionerBuilder;
        readonly IApplyShelveWithConflictsQuestionerBuilder
            mApplyShelveWithConflictsQuestionerBuilder;
        readonly IPendingChangesUpdater
            mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly IEnableSwitchAndShelveFeatureDialog mEnableSwitchAndShelveFeatureDialog;
        readonly SwitchController.IContinueWithPendingChangesQuestionerBuilder
            mContinueWithPendingChangesQuestionerBuilder;
        readonly IUpdateReport mUpdateReport;
        readonly IApplyShelveReport mApplyShelveReport;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IQueryRefreshableView mCurrentView;
        readonly IProgressControls mProgressControls;
        /// <summary>
        /// The view that owns this instance; it decides which other view CreateLabel and
        /// RenameLabel refresh.
        /// </summary>
        readonly ViewType mViewType;
        readonly IWorkspaceWindow mWorkspaceWindow;
        readonly WorkspaceInfo mWkInfo;
    }
}
