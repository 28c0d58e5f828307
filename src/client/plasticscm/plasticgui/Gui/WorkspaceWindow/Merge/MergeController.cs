/*
 * Runs one merge session for the GUI merge view. It resolves the merged object, the ancestor and,
 * for merge-to, the destination into a MergeSource and root mount point. It applies workspace
 * local changes in memory and asks an IFindMerge for the MergeResult, which it can later process
 * into the workspace or apply server side. CalculateMerge must run first, because it fills
 * mMergeSource, mMountPoint, mApplyLocalResult, mMergeProgress and mApplyMerge, which later
 * recalculations, ProcessMerges and GetProgress read. Resolved directory conflicts are kept per
 * mount point in mSolvedConflicts and fed back into every recalculation, recursing into writable
 * xlink results.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Commands;
using Codice.Client.Commands.Merge;
using Codice.Client.Commands.Tree;
using Codice.Client.Common.Locks;
using Codice.Client.Common.Threading;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.Filters;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.BaseCommands.Merge.IncomingChanges;
using Codice.Client.BaseCommands.Merge.MergeTo;
using Codice.Client.Interfaces;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Interfaces;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Serialization;
using Codice.CM.Client.Differences.Merge;
using Codice.LogWrapper;
using PlasticGui;
using PlasticGui.WorkspaceWindow.BranchExplorer;
using PlasticGui.WorkspaceWindow.Merge;

using ApplyWorkspaceLocalChanges = Codice.Client.BaseCommands.Merge.ApplyWorkspaceLocalChanges;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeController : MergeViewLogic.IMergeController
    {
        public MergeSource MergeSource
        {
            get { return mMergeSource; }
        }

        public MergeResult MergeResult
        {
            get { return mMergeResult; }
        }

        public ExplainMergeData ExplainMergeData
        {
            get { return mExplainMergeData; }
        }

        public MergeSolvedFileConflicts SolvedFileConflicts
        {
            get { return mSolvedFileConflicts; }
        }

        public Dictionary<DirectoryConflict, DirectoryConflictResolveActions>
            ConflictsResolution
        {
            get { return mConflictsResolution; }
        }

        /// <summary>
        /// For interval merges, both infos must be ChangesetInfo, because the ordering check reads
        /// their timestamps and ids. If the ancestor is the later changeset, the two are swapped so
        /// mMergeObjectInfo always holds the later end. For example, ancestor cs 12 at 10:00 and
        /// object cs 8 at 09:00 become ancestor cs 8 and object cs 12.
        /// </summary>
        public MergeController(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            ObjectInfo objectInfo,
            ObjectInfo ancestorChangesetInfo,
            EnumMergeType mergeType,
            bool isIncomingMerge,
            IProgressNotifier notifier)
        {
            mWkInfo = wkInfo;
            mRepSpec = repSpec;
            mMergeObjectInfo = objectInfo;
            mAncestorChangesetInfo = ancestorChangesetInfo;
            mMergeType = mergeType;
            mProgressNotifier = notifier;

            mbIsIncomingMerge = isIncomingMerge;

            if (MergeTypeClassifier.IsIntervalMerge(mMergeType)
                && IsUnsortedIntervalMerge(mAncestorChangesetInfo as ChangesetInfo,
                    mMergeObjectInfo as ChangesetInfo))
            {
                ChangesetInfo tmpChangeset = mMergeObjectInfo as ChangesetInfo;
                mMergeObjectInfo = mAncestorChangesetInfo;
                mAncestorChangesetInfo = tmpChangeset;
            }
        }

        /// <summary>
        /// Incoming merges and merge-to skip the check. Otherwise it is needed only when no merge
        /// with the same source, ancestor and merge type is already recorded as in progress in this
        /// workspace.
        /// </summary>
        public bool IsPendingChangesInWorkspaceCheckNeeded()
        {
            if (IsIncomingMerge(mMergeType))
                return false;

            if (IsMergeTo())
                return false;

            // Side effect: this call also sets mMergeSource and mMountPoint, through the out
            // parameter in CalculateMergeSource.
            mMergeSource = CalculateMergeSource(false);

            return !MergeInProgress.IsInProgress(
               mWkInfo,
               Plastic.API,
               mMergeSource.srcCsetId,
               mMergeSource.ancestorCsetId,
               MergeTypeTranslator.GetMergeType(mMergeSource));
        }

        /// <summary>
        /// Passes the GUI's pending-changes visibility settings, so changed, deleted, manually
        /// moved and hidden items count only when the user's configuration shows them.
        /// </summary>
        public bool HasPendingChangesInWorkspace()
        {
            PlasticGuiConfigData config = PlasticGuiConfig.Get().Configuration;

            return VisiblePendingChangesChecker.HasPendingChanges(mWkInfo,
                config.CommitShowChanged,
                config.CommitShowDeleted,
                config.CommitCalculateManuallyMoved,
                config.ShowHiddenChangedItems);
        }

        /// <summary>
        /// State is cleaned when there was no previous object or the new one differs by Equals.
        /// Passing the same object again keeps resolved conflicts and file resolutions.
        /// </summary>
        public void UpdateMergeObjectInfoAndCleanStateIfNeeded(ObjectInfo objectInfo)
        {
            bool bCleanStateNeeded = mMergeObjectInfo == null ||
                !mMergeObjectInfo.Equals(objectInfo);

            mMergeObjectInfo = objectInfo;

            if (bCleanStateNeeded)
            {
                CleanState();
            }
        }

        /// <summary>
        /// With no merge object, the result becomes null and nothing else runs. When starting,
        /// state is reset first. For incoming merges the cloaked rules are loaded, and the updaters
        /// are refreshed unless this is an auto-refresh. A supplied calculatedMergeResult provides
        /// the source, mount, conflicts and progress, so they are not recomputed.
        /// </summary>
        public void CalculateMerge(
            bool bIsStartingMerge,
            bool bIsCalculatingFromAutoRefresh,
            CalculatedMergeResult calculatedMergeResult,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater)
        {
            if (mMergeObjectInfo == null)
            {
                mMergeResult = null;
                return;
            }

            if (bIsStartingMerge)
            {
                CleanState();

                mProgressNotifier.SetProgressElement(
                    new ProgressEventArgs(PlasticLocalization.GetString(
                        PlasticLocalization.Name.ApplyingLocalChanges)));

                // mCloakedRulesLoader is only assigned here. It stays null for non-incoming
                // merges, and it keeps an earlier value when a later call is not a start.
                if (mbIsIncomingMerge)
                {
                    CheckCloakedChanges.Check(mWkInfo);
                    mCloakedRulesLoader = new CloakedRulesLoader(
                        GlobalConfig.Instance, mWkInfo, true);
                }

                if (incomingChangesUpdater != null && !bIsCalculatingFromAutoRefresh)
                    incomingChangesUpdater.Update(DateTime.Now);

                if (shelvedChangesUpdater != null && !bIsCalculatingFromAutoRefresh)
                    shelvedChangesUpdater.Update(DateTime.Now);
            }

            mProgressNotifier.SetProgressElement(
                new ProgressEventArgs(PlasticLocalization.GetString(
                    PlasticLocalization.Name.LoadingFindMerge)));

            // The in-memory application is redone on every call. Its ChangedTree is what FindMerge
            // compares against, and its AppliedChanges are used later when ProcessMerges writes
            // local changes for real.
            mApplyLocalResult = ApplyLocalChanges.ApplyInMemoryForFindMerge(
                mWkInfo, mMergeType);

            if (calculatedMergeResult != null)
            {
                mMergeSource = calculatedMergeResult.MergeSource;
                mMountPoint = calculatedMergeResult.MountPoint;

                // Seeds the root mount's solved conflicts with those carried by the precomputed
                // result, so FindMerge treats them as already resolved.
                mSolvedConflicts.Add(mMountPoint.Id,
                    calculatedMergeResult.MergeConflicts);

                mMergeProgress = calculatedMergeResult.StoreMergeProgress;
            }
            else
            {
                mMergeSource = CalculateMergeSource(bIsStartingMerge);
                mMergeProgress = BuildMergeProgress(
                    mWkInfo, mMergeSource, mbIsIncomingMerge);
            }

            // Built after the source is known, because IsShelve(mMergeSource) and the incoming
            // flag choose which ApplyMerge variant is created.
            mApplyMerge = BuildApplyMerge(
                mWkInfo, mMergeSource, mMergeProgress, mProgressNotifier, mbIsIncomingMerge);

            CalculateMergeWithMergeSourceCalculated(calculatedMergeResult == null ?
                null : calculatedMergeResult.MergeResult);
        }

        /// <summary>
        /// Uses the given result when present; otherwise it runs FindMerge with the root mount's
        /// solved conflicts. FindMerge returns null for statuses it does not accept. Resolved
        /// writable xlink conflicts found in the result are then stored, so later recalculations
        /// keep them.
        /// </summary>
        public void CalculateMergeWithMergeSourceCalculated(MergeResult mergeResult)
        {
            mMergeResult = mergeResult != null ?
                mergeResult : FindMerge(
                    mWkInfo,
                    mMergeSource,
                    mMountPoint.Mount,
                    mApplyLocalResult.ChangedTree,
                    mMergeProgress,
                    GetSolvedConflictsForMount(mMountPoint.Id),
                    GetFindMerge(),
                    mCloakedRulesLoader,
                    mbIsIncomingMerge);

            IncludeAutomaticResolvedWritableXlinkConflicts(mMergeResult, mMountPoint.Id);

            mExplainMergeData = ExplainMergeDataBuilder.BuildExplainMergeData(
                mMergeSource, mMergeResult);
        }

        /// <summary>
        /// With an xlink conflict, only that xlink's nested result is recomputed and the main
        /// result stays as it is. Without one, the whole main result is recomputed against the
        /// in-memory change tree.
        /// </summary>
        public void RecalculateMerge(
            ClientWritableXlinkConflict wConflict, MountPoint wMountPoint)
        {
            if (wConflict != null)
            {
                UpdateXlinkMergeResult(wConflict,
                    wMountPoint, mApplyLocalResult.ChangedTree);
                return;
            }

            UpdateMainMergeResult(mApplyLocalResult.ChangedTree);
        }

        public bool IsMergeTo()
        {
            return MergeTypeClassifier.IsMergeTo(mMergeType);
        }

        /// <summary>
        /// Shelves are recognised by a negative changeset id, the same rule IsShelve applies to the
        /// computed merge source. They only qualify when the merge type is a cherry pick of a
        /// changeset.
        /// </summary>
        public bool IsShelvesetMerge()
        {
            if (mMergeType != EnumMergeType.ChangesetCherryPick)
                return false;

            if (!(mMergeObjectInfo is ChangesetInfo))
                return false;

            return ((ChangesetInfo)mMergeObjectInfo).ChangesetId < 0;
        }

        public bool IsAutomaticShelvesetMerge()
        {
            return AutomaticShelveComment.IsAutomaticShelve(mMergeObjectInfo);
        }

        /// <summary>
        /// Requires mMountPoint and mMergeResult from a previous calculation. Only the checked
        /// paths stay in the result's conflicts.
        /// </summary>
        public void FilterShelvesetToApply(List<string> checkedPaths)
        {
            FilterShelveToApply.Filter(mMountPoint,
                mMergeResult.ResultConflicts, checkedPaths);
        }

        /// <summary>
        /// Processes only the selected paths, but the full result is also passed along. Success or
        /// failure, the finally block drops applied resolutions and recalculates the main result.
        /// After a success on an automatic shelve, the shelve changeset is deleted from the server.
        /// </summary>
        public void ProcessMerges(
            List<string> selectedPaths,
            MergeContributorType contributorType,
            IToolLauncher toolLauncher,
            List<ItemError> errors)
        {
            // Set before processing so that a failed attempt also counts. GetTextForStatus and the
            // merge-to check in HasMergeFinished read this flag.
            mbMergeAlreadyProcessed = true;

            MergeResult filteredMergeResult =
                MergeResultFilter.FilterChangedOnSourceAndDestination(
                    mMergeResult, mMountPoint, selectedPaths, true);

            bool bIsMergeSuccessful = false;
            TreeChangedNode changeTree = null;
            try
            {
                bIsMergeSuccessful = ProcessMerges(
                    mWkInfo,
                    mApplyMerge,
                    mMergeSource,
                    filteredMergeResult,
                    mMergeResult,
                    mMountPoint,
                    mSolvedFileConflicts,
                    toolLauncher,
                    GetSolvedConflictsForMount(mMountPoint.Id),
                    BuildMergeResolutionOptions(contributorType),
                    mApplyLocalResult,
                    errors,
                    mbIsIncomingMerge);

                // After processing, the merge has touched the real workspace, so the recalculation
                // in the finally block uses the stored workspace change tree instead of the
                // in-memory one.
                changeTree = CmConnection.Get().GetWorkspaceTreeHandler().GetChangesTree(mWkInfo);
            }
            catch
            {
                // On failure the in-memory state is rebuilt and the result and solved conflicts
                // are dropped before rethrowing. The finally block then runs with mMergeResult
                // null, so it skips filling PreviousSolvedConflicts and recalculates from the
                // fresh in-memory tree.
                mApplyLocalResult = ApplyLocalChanges.ApplyInMemoryForFindMerge(
                    mWkInfo, mMergeType);

                changeTree = mApplyLocalResult.ChangedTree;

                mMergeSource = CalculateMergeSource(false);
                mMergeResult = null;
                mSolvedConflicts.Clear();
                throw;
            }
            finally
            {
                // Keeps only solved conflicts that have a destination resolution or are writable
                // xlinks. The others have already been applied by processing.
                CleanAllAppliedResolvedConflicts(mSolvedConflicts.Values);

                UpdateMainMergeResult(changeTree);

                // mMergeObjectInfo is cast to ChangesetInfo here, which holds because an automatic
                // shelve is a changeset. The delete runs only when processing reported success.
                if (bIsMergeSuccessful && IsAutomaticShelvesetMerge())
                {
                    CmConnection.Get().GetItemHandler(mMountPoint.RepSpec.Server).DeleteChangeset(
                        mMergeSource.repInfo.Id,
                        ((ChangesetInfo)mMergeObjectInfo).ChangesetId);
                }
            }
        }

        /// <summary>
        /// The conflict must still be unsolved in the current result or in a resolved xlink's
        /// nested result; otherwise nothing happens. On any exception after that, the conflict is
        /// marked unsolved and removed from both stores before rethrowing, so a failed resolution
        /// leaves no trace.
        /// </summary>
        public void ResolveDirectoryConflict(DirectoryConflictResolutionData data)
        {
            try
            {
                if (!IsValidConflictToResolve(data.Conflict, mMergeResult))
                    return;

                TrackMergeEvent.DirectoryConflict(data.MountPoint.RepSpec, data.Conflict);

                DoResolveConflict(data.Conflict, data.Action, data.NewName);

                StoreResolvedConflict(data.MountPoint.Id, data.Conflict);

                // The indexer overwrites, so resolving the same conflict again replaces the
                // remembered action.
                mConflictsResolution[data.Conflict] = data.Action;

                // Resolutions that do not change the merge result skip the recalculation, which
                // can be costly.
                if (!data.Conflict.ResolutionChangesMergeResult())
                    return;

                RecalculateMerge(data.Xlink, data.MountPoint);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error recalculating merge: {0}", ex.Message);

                RemoveConflictResolution(data.MountPoint.Id, data.Conflict);

                throw;
            }
        }

        /// <summary>
        /// A null or empty selection means all conflicts. The main result is recalculated with no
        /// change tree when a subset was chosen or when solving succeeded, so a failed attempt on
        /// everything leaves the result untouched.
        /// </summary>
        public bool SolveMergeToFileConflicts(
            List<string> selectedPaths,
            MergeContributorType contributorType,
            IToolLauncher toolLauncher)
        {
            MergeResult filteredMergeResult = selectedPaths == null || selectedPaths.Count == 0 ?
                mMergeResult : MergeResultFilter.FilterChangedOnSourceAndDestination(
                    mMergeResult, mMountPoint, selectedPaths, true);

            bool bSuccess = MergeToFileConflictResolver.TrySolveMergeToFileConflicts(
                mMergeSource,
                filteredMergeResult,
                BuildMergeResolutionOptions(contributorType),
                mSolvedFileConflicts,
                toolLauncher,
                new MergeToFileTypeChecker(mWkInfo, true),
                mProgressNotifier);

            if ((selectedPaths != null && selectedPaths.Count != 0) || bSuccess)
                UpdateMainMergeResult(null);

            return bSuccess;
        }

        /// <summary>
        /// For ordinary merges, the merge is finished when there is no result or its conflicts
        /// object is null. Merge-to is finished only after ProcessMerges has run and every file
        /// conflict on the root mount has a stored resolution.
        /// </summary>
        public bool HasMergeFinished()
        {
            if (!IsMergeTo())
                return mMergeResult == null || mMergeResult.ResultConflicts == null;

            if (!mbMergeAlreadyProcessed)
                return false;

            return MergeToFileConflictChecker.AreMergeToFileConflictsResolved(
                mMergeResult, mMountPoint.Id, mSolvedFileConflicts);
        }

        /// <summary>
        /// Sends the root mount's solved directory conflicts and the stored file resolutions along
        /// with the comment, and returns the server's result.
        /// </summary>
        public ClientMergeToResult ApplyMergeTo(string mergeComment)
        {
            return MergeToApplier.ApplyMergeTo(
                mMergeSource,
                mMergeResult,
                GetSolvedConflictsForMount(mMountPoint.Id),
                mergeComment,
                mSolvedFileConflicts,
                CmConnection.Get().GetOperationsHandler());
        }

        public void DeleteMergeToFileConflictsLocalData()
        {
            MergeToFileConflictCleaner.DeleteMergeToFileConflictsLocalData(
                mSolvedFileConflicts);
        }

        /// <summary>
        /// For merge-to, the tree starts at an unloaded root built from the repository info rather
        /// than at the calculated mount point.
        /// </summary>
        public MountPointWithPath GetRootMountPoint()
        {
            if (!IsMergeTo())
                return mMountPoint;

            return MountPointWithPath.BuildNotLoadedRootMountPoint(
                mMergeSource.repInfo);
        }

        /// <summary>
        /// A valid result is required. For merge-to without server-side merge enabled, any conflict
        /// blocks merging. Otherwise the status must be exactly OK, so InvalidDestinationBranch and
        /// NoBaseLayout results, which FindMerge still keeps, cannot be merged.
        /// </summary>
        public bool CanMerge()
        {
            if (mMergeResult == null)
                return false;

            if (IsMergeToWithConflictsRestriction(IsMergeTo()) &&
                HaveMergeConflicts(mMergeResult))
                return false;

            return mMergeResult.ResultStatus == MergeResultStatus.OK;
        }

        public UpdateProgress GetProgress()
        {
            return mApplyMerge.GetProgress();
        }

        /// <summary>
        /// Resolves repository, object and ancestor specs, plus the destination branch for
        /// merge-to, then builds the merge source and writes the root mount to mMountPoint. Dialog
        /// parameters, when set, override the ancestor spec and can turn off merge tracking.
        /// </summary>
        public MergeSource CalculateMergeSource(bool bIsStartingMerge)
        {
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(mRepSpec);
            RepObjectSpec repObjectSpec = GetObjectSpec(mRepSpec, mMergeObjectInfo);
            RepObjectSpec ancestorRepObjectSpec = GetObjectSpec(
                mRepSpec, mAncestorChangesetInfo);

            BranchSpec destinationBranchSpec = null;

            // In merge-to, mAncestorChangesetInfo is what gets resolved into the destination
            // branch spec.
            if (MergeTypeClassifier.IsMergeTo(mMergeType))
            {
                string destinationRepObjectSpec = SpecGenerator.GetSpecFromRepObjectInfo(
                    mRepSpec,
                    mAncestorChangesetInfo,
                    mWkInfo,
                    CmConnection.Get().UnityOrgResolver);

                destinationBranchSpec = MergeSpecResolver.GetDestinationSpec(
                    destinationRepObjectSpec, repInfo, null);
            }

            return MergeSourceBuilder.BuildMergeSource(
                repInfo,
                mWkInfo,
                mMergeDialogParameters != null &&
                    mMergeDialogParameters.AncestorSpec != null
                        ? mMergeDialogParameters.AncestorSpec
                        : ancestorRepObjectSpec as ChangesetSpec,
                repObjectSpec,
                destinationBranchSpec,
                mMergeType,
                bIsStartingMerge,
                mMergeDialogParameters != null &&
                    mMergeDialogParameters.Options.IgnoreMergeTracking,
                mMergeDialogParameters != null &&
                    mMergeDialogParameters.Strategy ==
                    Codice.CM.Common.MergeStrategy.StrategyNoMergeTracking,
                null,
                out mMountPoint);
        }

        /// <summary>
        /// Unlike HasMergeFinished, this does not require ProcessMerges to have run first.
        /// </summary>
        bool MergeViewLogic.IMergeController.HasMergeToFinished()
        {
            return MergeToFileConflictChecker.AreMergeToFileConflictsResolved(
                mMergeResult, mMountPoint.Id, mSolvedFileConflicts);
        }

        /// <summary>
        /// Walks resolved writable xlink conflicts depth first and stores each one under its
        /// parent's mount id. It then recurses into the nested result using a mount id derived from
        /// the conflict and the parent, so every nesting level has its own list.
        /// </summary>
        void IncludeAutomaticResolvedWritableXlinkConflicts(
            MergeResult mergeResult,
            MountPointId mountId)
        {
            if (mergeResult == null)
                return;

            if (mergeResult.ResultConflicts == null)
                return;

            foreach (ClientWritableXlinkConflict conflict in
                mergeResult.ResultConflicts.WritableXlinkConflicts)
            {
                if (!conflict.IsResolved())
                    continue;

                StoreResolvedConflict(mountId, conflict);

                IncludeAutomaticResolvedWritableXlinkConflicts(
                    conflict.XlinkMergeResult,
                    XlinkMountPointBuilder.BuildXlinkMountPointId(conflict, mountId));
            }
        }

        /// <summary>
        /// Before recomputing, the current solved conflicts, including those of nested xlinks, are
        /// copied into the source's PreviousSolvedConflicts. This is skipped when there is no
        /// current result or no conflicts object.
        /// </summary>
        void UpdateMainMergeResult(TreeChangedNode changeTree)
        {
            if (mMergeResult != null && mMergeResult.ResultConflicts != null)
            {
                mMergeSource.PreviousSolvedConflicts = FillSolvedConflicts(
                    mMergeResult, mMountPoint.Id);
            }

            mMergeResult = FindMerge(
                mWkInfo,
                mMergeSource,
                mMountPoint.Mount,
                changeTree,
                mMergeProgress,
                GetSolvedConflictsForMount(mMountPoint.Id),
                GetFindMerge(),
                mCloakedRulesLoader,
                mbIsIncomingMerge);
        }

        /// <summary>
        /// Recomputes only the xlink's nested result, after giving it the solved conflicts stored
        /// for its own mount.
        /// </summary>
        void UpdateXlinkMergeResult(
            ClientWritableXlinkConflict wConflict,
            MountPoint mountPoint,
            TreeChangedNode changedTree)
        {
            wConflict.ResolvedConflicts = FillSolvedConflicts(
                wConflict.XlinkMergeResult, mountPoint.Id);

            WritableXlinkConflictResolver.UpdateResolvedConflict(
                mWkInfo,
                wConflict,
                mountPoint,
                changedTree,
                mMergeProgress,
                CmConnection.Get().GetOperationsHandler(),
                CmConnection.Get().GetWorkspaceTreeHandler());
        }

        /// <summary>
        /// Fills ResolvedConflicts on every resolved xlink at any depth, then returns this mount's
        /// stored list. When none is stored, an empty list that is not kept is returned.
        /// </summary>
        MergeConflictArray FillSolvedConflicts(
            MergeResult mergeResult,
            MountPointId mountId)
        {
            if (mergeResult != null && mergeResult.ResultConflicts != null)
            {
                foreach (ClientWritableXlinkConflict conflict in
                    mergeResult.ResultConflicts.WritableXlinkConflicts)
                {
                    if (!conflict.IsResolved())
                        continue;

                    conflict.ResolvedConflicts = FillSolvedConflicts(
                        conflict.XlinkMergeResult,
                        XlinkMountPointBuilder.BuildXlinkMountPointId(conflict, mountId));
                }
            }

            return GetSolvedConflictsForMount(mountId);
        }

        /// <summary>
        /// Undoes a resolution in three places: the conflict's own state, the per-mount list and
        /// the action map. A null conflict does nothing.
        /// </summary>
        void RemoveConflictResolution(
            MountPointId mountId,
            DirectoryConflict conflict)
        {
            if (conflict == null)
                return;

            conflict.SetAsUnsolved();

            RemoveResolvedConflict(mountId, conflict);

            mConflictsResolution.Remove(conflict);
        }

        /// <summary>
        /// File conflicts get a new instance instead of being cleared, so any reference to the old
        /// object still holds its old resolutions.
        /// </summary>
        void CleanState()
        {
            mbMergeAlreadyProcessed = false;
            mSolvedConflicts.Clear();
            mSolvedFileConflicts = new MergeSolvedFileConflicts();
            mConflictsResolution.Clear();
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by callers persist. A missing mount gets
        /// a fresh list that is not stored, and changes to it are lost.
        /// </summary>
        public MergeConflictArray GetSolvedConflictsForMount(MountPointId mountId)
        {
            MergeConflictArray solvedConflicts;

            if (mSolvedConflicts.TryGetValue(mountId, out solvedConflicts))
                return solvedConflicts;

            return new MergeConflictArray();
        }

        public int GetPendingDirectoryConflicts()
        {
            return PendingDirectoryConflictCount.Get(mMergeResult);
        }

        public int GetSolvedDirectoryConflicts()
        {
            return SolvedDirectoryConflictCount.Get(mMergeResult);
        }

        /// <summary>
        /// Returns false when no ApplyMerge was built. Local changes that affect the merged items
        /// are written to the workspace first. Incoming merges then take their own path, which
        /// receives no error list. Regular merges skip checkouts for shelves and collect item
        /// errors into errors.
        /// </summary>
        static bool ProcessMerges(
            WorkspaceInfo wkInfo,
            ApplyMerge applyMerge,
            MergeSource mergeSource,
            MergeResult filteredMergeResult,
            MergeResult mergeResult,
            MountPointWithPath mount,
            MergeSolvedFileConflicts solvedFiles,
            IToolLauncher xMergeLauncher,
            MergeConflictArray solvedConflicts,
            MergeResolutionOptions options,
            ApplyWorkspaceLocalChanges.ResultForFindMerge applyChangesResult,
            List<ItemError> errors,
            bool isIncomingMerge)
        {
            if (applyMerge == null)
                return false;

            if (applyChangesResult != null)
            {
                List<ChangeInfo> localChanges =
                    CalculateLocalChangesInvolvedInMerge.Calculate(
                        applyChangesResult.AppliedChanges, mergeResult);

                ApplyWorkspaceLocalChanges.ApplyForProcessMerge(
                    wkInfo, localChanges, ApplyLocalChanges.GetMovedMatchingOptionsFromGuiConfig(
                        PlasticFlavor.Plastic), IsShelve(mergeSource));
            }

            if (isIncomingMerge)
            {
                return applyMerge.ProcessIncomingChanges(
                        mergeSource,
                        filteredMergeResult,
                        mergeResult,
                        mount,
                        solvedFiles,
                        xMergeLauncher,
                        solvedConflicts,
                        options);
            }

            return applyMerge.ProcessMerges(
                mergeSource,
                filteredMergeResult,
                mergeResult,
                mount,
                solvedFiles,
                xMergeLauncher,
                solvedConflicts,
                options,
                IsShelve(mergeSource) ?
                    MergeFileCheckoutMode.Skip : MergeFileCheckoutMode.Normal,
                errors);
        }

        /// <summary>
        /// Creates the list for a mount on first use, then appends the conflict.
        /// </summary>
        public void StoreResolvedConflict(MountPointId mountId, DirectoryConflict conflict)
        {
            MergeConflictArray solvedconflictsForMount;
            if (!mSolvedConflicts.TryGetValue(mountId, out solvedconflictsForMount))
            {
                solvedconflictsForMount = new MergeConflictArray();
                mSolvedConflicts.Add(mountId, solvedconflictsForMount);
            }

            solvedconflictsForMount.Add(conflict);
        }

        /// <summary>
        /// A mount with no stored list is ignored.
        /// </summary>
        public void RemoveResolvedConflict(MountPointId mountId, DirectoryConflict conflict)
        {
            MergeConflictArray solvedconflictsForMount;
            if (!mSolvedConflicts.TryGetValue(mountId, out solvedconflictsForMount))
                return;

            solvedconflictsForMount.Remove(conflict);
        }

        /// <summary>
        /// After processing, a non-incoming merge shows the already-processed text regardless of
        /// the current result.
        /// </summary>
        public string GetTextForStatus()
        {
            if (mbMergeAlreadyProcessed && !mbIsIncomingMerge)
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeAlreadyProcessed);
            }

            return MergeViewTexts.GetTextForStatus(mMergeResult, mbIsIncomingMerge);
        }

        /// <summary>
        /// Turns an object info into a spec string for this workspace and repository, then resolves
        /// it into the merge source object spec.
        /// </summary>
        RepObjectSpec GetObjectSpec(RepositorySpec repSpec, ObjectInfo objectInfo)
        {
            string repObjectSpec = SpecGenerator.GetSpecFromRepObjectInfo(
                repSpec,
                objectInfo,
                mWkInfo,
                CmConnection.Get().UnityOrgResolver);

            return MergeSpecResolver.ResolveMergeSourceSpec(
                repObjectSpec, repSpec, null);
        }

        /// <summary>
        /// Delegates to the given finder and returns null unless the status is one of the three
        /// IsValidMergeResult accepts. Callers treat null as having no merge result.
        /// </summary>
        static MergeResult FindMerge(
            WorkspaceInfo wkInfo,
            MergeSource mergeSource,
            MountPoint mount,
            TreeChangedNode changedTree,
            StoreMergeProgress storeMergeProgress,
            MergeConflictArray solvedConflicts,
            IFindMerge findMerge,
            ICloakedRulesLoader cloakedRulesLoader,
            bool isIncomingMerge)
        {
            MergeResult result = findMerge.FindWithSolvedConflicts(
                wkInfo,
                mergeSource,
                mount,
                changedTree,
                storeMergeProgress,
                solvedConflicts,
                isIncomingMerge,
                CmConnection.Get().GetOperationsHandler(),
                CmConnection.Get().GetWorkspaceTreeHandler(),
                cloakedRulesLoader);

            if (!IsValidMergeResult(result))
                return null;

            return result;
        }

        static bool IsValidMergeResult(MergeResult result)
        {
            switch (result.ResultStatus)
            {
                case MergeResultStatus.InvalidDestinationBranch:
                case MergeResultStatus.OK:
                case MergeResultStatus.NoBaseLayout:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when the first changeset is later, or when both have the same timestamp and the
        /// first has the higher id. For example, timestamps equal with ids 15 and 9 returns true.
        /// </summary>
        bool IsUnsortedIntervalMerge(
            ChangesetInfo changesetInfo1,
            ChangesetInfo changesetInfo2)
        {
            int timeStampComparison = changesetInfo1.UtcTimeStamp
                .CompareTo(changesetInfo2.UtcTimeStamp);

            if (timeStampComparison > 0)
                return true;

            return timeStampComparison == 0 &&
                changesetInfo1.ChangesetId > changesetInfo2.ChangesetId;
        }

        /// <summary>
        /// Shelves are merged through negative changeset ids, so a negative source id selects the
        /// shelve paths for progress, apply and checkout.
        /// </summary>
        static bool IsShelve(MergeSource mergeSource)
        {
            return mergeSource.srcCsetId < 0;
        }

        /// <summary>
        /// A null result or missing conflicts returns false. Otherwise it searches unsolved
        /// directory conflicts by Equals and then recurses into each resolved writable xlink's
        /// nested result.
        /// </summary>
        public static bool IsValidConflictToResolve(
            DirectoryConflict conflict,
            MergeResult merges)
        {
            if (merges == null || merges.ResultConflicts == null)
                return false;

            foreach (DirectoryConflict conflictItem in
                merges.ResultConflicts.GetUnsolvedDirectoryConflicts())
            {
                if (conflictItem == null)
                    continue;

                if (conflictItem.Equals(conflict))
                    return true;
            }

            foreach (ClientWritableXlinkConflict wConflict in
                merges.ResultConflicts.WritableXlinkConflicts)
            {
                if (!wConflict.IsResolved())
                    continue;

                if (IsValidConflictToResolve(conflict, wConflict.XlinkMergeResult))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the action. Any action not listed leaves the conflict unchanged without
        /// error.
        /// </summary>
        public void DoResolveConflict(
            DirectoryConflict conflict,
            DirectoryConflictResolveActions resolveAction,
            string newName)
        {
            switch (resolveAction)
            {
                case DirectoryConflictResolveActions.KeepSrcChanges:
                    KeepSource(conflict);
                    break;
                case DirectoryConflictResolveActions.KeepDstChanges:
                    KeepDestination(conflict);
                    break;
                case DirectoryConflictResolveActions.RenameOnDst:
                    RenameDestination(conflict, newName);
                    break;
            }
        }

        /// <summary>
        /// Throws a localized error when this conflict type cannot be resolved by keeping the
        /// source side.
        /// </summary>
        void KeepSource(DirectoryConflict conflict)
        {
            if (!(conflict is IKeepSrcDstResolution))
            {
                throw new Exception(PlasticLocalization.GetString(
                    PlasticLocalization.Name.KeepSrcNotSupported));
            }

            IKeepSrcDstResolution editAgainstDeletion =
                (IKeepSrcDstResolution)conflict;

            editAgainstDeletion.KeepSource();
        }

        /// <summary>
        /// Throws a localized error when this conflict type cannot be resolved by keeping the
        /// destination side.
        /// </summary>
        void KeepDestination(DirectoryConflict conflict)
        {
            if (!(conflict is IKeepSrcDstResolution))
            {
                throw new Exception(PlasticLocalization.GetString(
                    PlasticLocalization.Name.KeepDstNotSupported));
            }

            IKeepSrcDstResolution editAgainstDeletion =
                (IKeepSrcDstResolution)conflict;

            editAgainstDeletion.KeepDestination();
        }

        /// <summary>
        /// Throws a localized error when the conflict cannot be resolved by renaming, and otherwise
        /// renames the destination item to newName.
        /// </summary>
        void RenameDestination(DirectoryConflict conflict, string newName)
        {
            if (!(conflict is IRenameResolution))
            {
                throw new Exception(PlasticLocalization.GetString(
                    PlasticLocalization.Name.RenameNotSupported));
            }

            IRenameResolution duplicateNameConflict =
                (IRenameResolution)conflict;

            duplicateNameConflict.RenameDestination(newName);
        }

        /// <summary>
        /// The resolution type comes from the dialog parameters when set, otherwise xmerge.
        /// Comparison and encoding settings come from the GUI configuration.
        /// </summary>
        MergeResolutionOptions BuildMergeResolutionOptions(
            MergeContributorType contributorType)
        {
            return new MergeResolutionOptions(
                mMergeDialogParameters != null ?
                    mMergeDialogParameters.Options.ResolutionType.ToString() :
                    MergeResolutionType.xmerge.ToString(),
                contributorType,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding,
                PlasticGuiConfig.Get().Configuration.ResultEncoding,
                false,
                false);
        }

        static bool IsIncomingMerge(EnumMergeType enumMergeType)
        {
            return enumMergeType == EnumMergeType.IncomingMerge;
        }

        /// <summary>
        /// Restricted only for merge-to when the client config has server-side merge disabled.
        /// </summary>
        static bool IsMergeToWithConflictsRestriction(bool isMergeTo)
        {
            return isMergeTo &&
                   !ClientConfig.Get().GetClientConfigData().IsServerSideMergeEnabled();
        }

        static bool HaveMergeConflicts(MergeResult mergeResult)
        {
            if (mergeResult == null || mergeResult.ResultConflicts == null)
                return false;

            return mergeResult.ResultConflicts.HasConflicts();
        }

        /// <summary>
        /// The test setters replace internal collaborators and state directly, without the
        /// recalculation the public flow performs.
        /// </summary>
        public void SetApplyMergeForTesting(
            ApplyMerge applyMerge)
        {
            mApplyMerge = applyMerge;
        }

        public void SetFindMergeForTesting(
            IFindMerge findMerge)
        {
            mFindMerge = findMerge;
        }

        public void SetMergeSourceForTesting(MergeSource mergeSource)
        {
            mMergeSource = mergeSource;
        }

        public void SetMountPointForTesting(MountPointWithPath mountPoint)
        {
            mMountPoint = mountPoint;
        }

        public void SetMergeResultForTesting(MergeResult mergeResult)
        {
            mMergeResult = mergeResult;
        }

        public void SetExplainMergeDataForTesting(ExplainMergeData explainMergeData)
        {
            mExplainMergeData = explainMergeData;
        }

        /// <summary>
        /// Read by CalculateMergeSource and BuildMergeResolutionOptions, so it takes effect only on
        /// calculations and processing that run after it is set.
        /// </summary>
        void MergeViewLogic.IMergeController.SetMergeDialogParameters(
            MergeDialogParameters mergeDialogParameters)
        {
            mMergeDialogParameters = mergeDialogParameters;
        }

        /// <summary>
        /// An injected finder takes precedence; otherwise a new default finder is created on each
        /// call.
        /// </summary>
        IFindMerge GetFindMerge()
        {
            if (mFindMerge != null)
                return mFindMerge;

            return new Find();
        }

        /// <summary>
        /// Shelve is checked before incoming, so an incoming shelve source still gets shelve
        /// progress.
        /// </summary>
        static StoreMergeProgress BuildMergeProgress(
            WorkspaceInfo wkInfo, MergeSource source, bool bIsIncomingMerge)
        {
            if (IsShelve(source))
                return BuildMerge.ProgressForShelve(wkInfo);

            if (bIsIncomingMerge)
                return BuildMerge.ProgressForIncomingChanges(wkInfo);

            return BuildMerge.ProgressForMerge(wkInfo);
        }

        /// <summary>
        /// Uses the same priority as BuildMergeProgress: shelve first, then incoming, then regular
        /// merge.
        /// </summary>
        static ApplyMerge BuildApplyMerge(
            WorkspaceInfo wkInfo,
            MergeSource source,
            StoreMergeProgress mergeProgress,
            IProgressNotifier progressNotifier,
            bool bIsIncomingMerge)
        {
            if (IsShelve(source))
            {
                return BuildMerge.ApplyMergeForShelveWithMergeProgressAndProgressNotifier(
                    wkInfo, mergeProgress, progressNotifier);
            }

            if (bIsIncomingMerge)
            {
                return BuildMerge.ApplyMergeForIncomingChangesWithMergeProgressAndProgressNotifier(
                    wkInfo, mergeProgress, progressNotifier);
            }

            return BuildMerge.ApplyMergeForRegularMergeWithMergeProgressAndProgressNotifier(
                wkInfo, mergeProgress, progressNotifier);
        }

        static void CleanAllAppliedResolvedConflicts(ICollection<MergeConflictArray> solvedConflictsByMountPoint)
        {
            foreach (MergeConflictArray solvedConflicts in
                solvedConflictsByMountPoint)
                CleanAppliedResolvedConflicts(solvedConflicts);
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
        /// Each entry is cast to DirectoryConflict.
        /// </summary>
        static void CleanAppliedResolvedConflicts(MergeConflictArray solvedConflicts)
        {
            for (int i = solvedConflicts.Count - 1; i >= 0; i--)
            {
                DirectoryConflict dirConflict = (DirectoryConflict)solvedConflicts[i];
                if (dirConflict.HasDestinationResolution())
                    continue;

                if (dirConflict is ClientWritableXlinkConflict)
                    continue;

                solvedConflicts.RemoveAt(i);
            }
        }

        /// <summary>
        /// Lets tests replace the find step through SetFindMergeForTesting.
        /// </summary>
        public interface IFindMerge
        {
            MergeResult FindWithSolvedConflicts(
                WorkspaceInfo wkInfo,
                MergeSource mergeSource,
                MountPoint mount,
                TreeChangedNode changedTree,
                StoreMergeProgress storeMergeProgress,
                MergeConflictArray solvedConflicts,
                bool bIsIncomingMerge,
                IOperationsHandler opHandler,
                IWorkspaceTreeHandler treeHandler,
                ICloakedRulesLoader cloakedRulesLoader);
        }

        /// <summary>
        /// Default finder that passes every argument unchanged to the library FindMerge.
        /// </summary>
        class Find : IFindMerge
        {
            MergeResult IFindMerge.FindWithSolvedConflicts(
                WorkspaceInfo wkInfo,
                MergeSource mergeSource,
                MountPoint mount,
                TreeChangedNode changedTree,
                StoreMergeProgress storeMergeProgress,
                MergeConflictArray solvedConflicts,
                bool bIsIncomingMerge,
                IOperationsHandler opHandler,
                IWorkspaceTreeHandler treeHandler,
                ICloakedRulesLoader cloakedRulesLoader)
            {
                return Codice.Client.BaseCommands.Merge.FindMerge.FindWithSolvedConflicts(
                    wkInfo, mergeSource, mount, changedTree, storeMergeProgress,
                    solvedConflicts, bIsIncomingMerge, opHandler, treeHandler, cloakedRulesLoader);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("MergeController");

        /// <summary>
        /// Set by ProcessMerges and reset by CleanState.
        /// </summary>
        bool mbMergeAlreadyProcessed = false;
        MergeSolvedFileConflicts mSolvedFileConflicts = new MergeSolvedFileConflicts();
        /// <summary>
        /// Starts as Empty, so reading ChangedTree before CalculateMerge gets the empty result's
        /// tree.
        /// </summary>
        ApplyWorkspaceLocalChanges.ResultForFindMerge mApplyLocalResult =
            ApplyWorkspaceLocalChanges.ResultForFindMerge.Empty;

        /// <summary>
        /// Solved directory conflicts keyed by mount point, so the root and each xlink mount keep
        /// separate lists.
        /// </summary>
        readonly Dictionary<MountPointId, MergeConflictArray> mSolvedConflicts =
                new Dictionary<MountPointId, MergeConflictArray>();

        /// <summary>
        /// Last action chosen for each resolved directory conflict, exposed as ConflictsResolution.
        /// </summary>
        readonly Dictionary<DirectoryConflict, DirectoryConflictResolveActions>
            mConflictsResolution = new Dictionary<DirectoryConflict, DirectoryConflictResolveActions>();

        MergeDialogParameters mMergeDialogParameters;
        MergeSource mMergeSource;

        CloakedRulesLoader mCloakedRulesLoader;

        MountPointWithPath mMountPoint;
        StoreMergeProgress mMergeProgress;
        ApplyMerge mApplyMerge;
        IFindMerge mFindMerge;
        MergeResult mMergeResult;

        ExplainMergeData mExplainMergeData;

        /// <summary>
        /// Not readonly, unlike mAncestorChangesetInfo, because
        /// UpdateMergeObjectInfoAndCleanStateIfNeeded replaces it after construction.
        /// </summary>
        ObjectInfo mMergeObjectInfo;

        readonly IProgressNotifier mProgressNotifier;
        readonly bool mbIsIncomingMerge;

        readonly EnumMergeType mMergeType;
        readonly ObjectInfo mAncestorChangesetInfo;
        readonly WorkspaceInfo mWkInfo;
        readonly RepositorySpec mRepSpec;
    }
}
