/*
 * Creates MergeSource objects for the GUI from the core merge builder. It then fills in the
 * destination changeset from the workspace's loaded changeset, unless the merge is a merge-to. It
 * also creates the dialog's MergeDialogParameters from a merge type. BuildMergeParameters turns
 * GUI flags into core MergeParameters, and FillMergeSource completes each source the same way.
 */
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands;
using Codice.Client.BaseCommands.Merge;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeSourceBuilder
    {
        /// <summary>
        /// Uses a mount the caller already has; the overload below resolves the mount from a cm
        /// path instead.
        /// </summary>
        public static MergeSource BuildMergeSource(
            RepositoryInfo repInfo,
            WorkspaceInfo wkInfo,
            MountPointWithPath mount,
            ChangesetSpec ancestorSpec,
            RepObjectSpec mergeSpec,
            BranchSpec destinationSpec,
            EnumMergeType mergeType,
            bool ignoreMergeTracking,
            bool manualStrategy,
            bool bIsStartingMerge)
        {
            MergeSource mergeSource = Codice.Client.BaseCommands.Merge.MergeSourceBuilder.BuildMergeSource(
                repInfo, ancestorSpec, mergeSpec, destinationSpec,
                BuildMergeParameters(mergeType, ignoreMergeTracking, manualStrategy));

            return FillMergeSource(wkInfo, mount, mergeType, bIsStartingMerge, mergeSource);
        }

        public static MergeSource BuildMergeSource(
            RepositoryInfo repInfo,
            WorkspaceInfo wkInfo,
            ChangesetSpec ancestorSpec,
            RepObjectSpec mergeSpec,
            BranchSpec destinationSpec,
            EnumMergeType mergeType,
            bool bIsStartingMerge,
            bool ignoreMergeTracking,
            bool manualStrategy,
            string mountCmPath,
            out MountPointWithPath mount)
        {
            MergeSource mergeSource = Codice.Client.BaseCommands.Merge.MergeSourceBuilder.BuildMergeSource(
                repInfo, ancestorSpec, mergeSpec, destinationSpec,
                BuildMergeParameters(mergeType, ignoreMergeTracking, manualStrategy));

            // The mount is resolved from the repository in the built merge source, and it is then
            // used to read the destination changeset.
            mount = BuildMountPoint(wkInfo, mergeSource.repInfo, mountCmPath, mergeType);

            return FillMergeSource(wkInfo, mount, mergeType, bIsStartingMerge, mergeSource);
        }

        /// <summary>
        /// Builds an incoming merge by hand: the source is the given head changeset, the
        /// destination is the changeset loaded at the mount, and the options request an automatic
        /// merge that updates the workspace.
        /// </summary>
        public static MergeSource BuildIncomingMergeSourceFromHeadChangesetId(
            WorkspaceInfo wkInfo,
            RepositoryInfo repInfo,
            MountPointWithPath mount,
            long headCsetId)
        {
            MergeSource mergeSource = new MergeSource();

            mergeSource.repInfo = repInfo;
            mergeSource.srcCsetId = headCsetId;
            mergeSource.mergeOptions = MergeOptions.AutoWeb | MergeOptions.Updateworkspace;

            IWorkspaceTreeHandler workspaceTreeHandler =
                CmConnection.Get().GetWorkspaceTreeHandler();

            mergeSource.dstCsetId = workspaceTreeHandler.GetLoadedChangeset(wkInfo, mount);

            return mergeSource;
        }

        public static MergeDialogParameters BuildMergeDialogParameters(
            EnumMergeType mergeType,
            RepositorySpec repSpec)
        {
            MergeDialogParameters parameters = new MergeDialogParameters();
            parameters.Options = new MergeDialogOptions();
            parameters.RepositorySpec = repSpec;
            // Merge types not listed, such as ChangesetMerge, leave all kind flags false and so
            // count as regular merges.
            switch (mergeType)
            {
                case EnumMergeType.ChangesetIntervalCherryPick:
                    parameters.CherryPicking = true;
                    parameters.Interval = true;
                    break;
                case EnumMergeType.BranchCherryPick:
                case EnumMergeType.ChangesetCherryPick:
                    parameters.CherryPicking = true;
                    break;
                case EnumMergeType.CherrypickSubtractiveMerge:
                    parameters.CherryPicking = true;
                    parameters.Subtractive = true;
                    break;
                case EnumMergeType.IntervalCherrypickSubtractiveMerge:
                    parameters.CherryPicking = true;
                    parameters.Subtractive = true;
                    parameters.Interval = true;
                    break;
            }

            if (!parameters.Interval &&
                (parameters.AncestorSpec != null))
            {
                parameters.Strategy = Codice.CM.Common.MergeStrategy.Manual;
            }

            return parameters;
        }

        /// <summary>
        /// A merge-to does not work on the workspace, so it uses the repository's root mount marked
        /// as not loaded; other merges look up where the repository is mounted at mountCmPath.
        /// </summary>
        static MountPointWithPath BuildMountPoint(
            WorkspaceInfo wkInfo,
            RepositoryInfo repInfo,
            string mountCmPath,
            EnumMergeType mergeType)
        {
            if (MergeTypeClassifier.IsMergeTo(mergeType))
                return MountPointWithPath.BuildNotLoadedRootMountPoint(repInfo);

            IWorkspaceTreeHandler treeHandler = CmConnection.Get().GetWorkspaceTreeHandler();

            return GetMountPointForRep.Get(wkInfo, repInfo, mountCmPath, treeHandler);
        }

        static MergeSource FillMergeSource(
            WorkspaceInfo wkInfo,
            MountPointWithPath mount,
            EnumMergeType mergeType,
            bool bIsStartingMerge,
            MergeSource result)
        {
            // For merge-to the destination from the core builder is kept; otherwise the
            // destination is what the workspace has loaded at the mount.
            if (!MergeTypeClassifier.IsMergeTo(mergeType))
            {
                IWorkspaceTreeHandler treeHandler = CmConnection.Get().GetWorkspaceTreeHandler();

                result.dstCsetId = treeHandler.GetLoadedChangeset(wkInfo, mount);
            }

            // Shelve progress is requested only when starting a merge whose source is not a
            // shelve.
            if (bIsStartingMerge &&
                !IsShelve(result))
            {
                result.mergeOptions |= MergeOptions.ShowShelveProgress;
            }

            return result;
        }

        static MergeParameters BuildMergeParameters(
            EnumMergeType mergeType, bool ignoreMergeTracking, bool manualStrategy)
        {
            MergeParameters mergeParameters = new MergeParameters();

            mergeParameters.CherryPicking = MergeTypeClassifier.IsCherrypickMerge(mergeType);
            mergeParameters.Subtractive = MergeTypeClassifier.IsSubtractiveMerge(mergeType);
            // Ignoring merge tracking is passed to the core as a forced merge.
            mergeParameters.Forced = ignoreMergeTracking;
            mergeParameters.Strategy = manualStrategy ?
                 Codice.CM.Common.MergeStrategy.Manual : Codice.CM.Common.MergeStrategy.Automatic;

            // BranchCherryPick counts as an interval here, although the dialog parameters do not
            // mark it as one.
            mergeParameters.Interval = MergeTypeClassifier.IsIntervalMerge(mergeType)
                || mergeType == EnumMergeType.BranchCherryPick;

            return mergeParameters;
        }

        static bool IsShelve(MergeSource mergeSource)
        {
            // A negative source changeset id is read as a shelve.
            return mergeSource.srcCsetId < 0;
        }
    }
}
