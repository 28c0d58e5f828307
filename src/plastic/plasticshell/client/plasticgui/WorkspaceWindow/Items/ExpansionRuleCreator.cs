/*
 * Builds a default expansion rule, a pair of source and destination branches, for a changeset in a
 * target repository. The public entry first finds the working branch behind a workspace path: it
 * uses the working branch of the path's mount point, or else the branch of the changeset loaded in
 * that mount. It then looks up the changeset's branch in the target repository. If that branch is
 * not the target's main branch, the rule maps the working branch onto it. Otherwise the rule maps
 * the working repository's main branch onto the target main branch.
 */
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class ExpansionRuleCreator
    {
        public static ExpansionRuleData CreateDefaultRule(
            WorkspaceInfo wkInfo,
            RepositoryInfo targetRepInfo,
            ChangesetInfo changeset,
            string parentPath)
        {
            RepositoryInfo workingRepInfo;
            // Also sets workingRepInfo, which is null when no mount point matches parentPath.
            BranchInfo workingBranch = WorkingBranch.GetWorkingBranch(
                wkInfo, parentPath, out workingRepInfo);

            // A null result means no rule can be built, so callers must handle null.
            if (workingBranch == null)
                return null;

            BranchInfo targetBranch = BranchCache.GetBranch(
                targetRepInfo, changeset.BranchId);

            return CreateDefaultRule(
                targetRepInfo, workingRepInfo,
                targetBranch, workingBranch);
        }

        static ExpansionRuleData CreateDefaultRule(
            RepositoryInfo targetRepInfo,
            RepositoryInfo workingRepInfo,
            BranchInfo targetBranch,
            BranchInfo workingBranch)
        {
            BranchInfo mainBranch = GetMainBranch(targetRepInfo);

            // Branches are compared by GUID, not by name or reference.
            if (targetBranch.GUID != mainBranch.GUID)
            {
                return CreateRule(workingBranch, targetBranch, false);
            }

            // In the main-to-main case the source is the working repository's main branch, not the
            // working branch found earlier.
            return CreateRule(GetMainBranch(workingRepInfo), mainBranch, true);
        }

        static BranchInfo GetMainBranch(RepositoryInfo repInfo)
        {
            return CmConnection.Get().GetBranchHandler(repInfo.Server).GetMainBranch(repInfo.Id);
        }

        static ExpansionRuleData CreateRule(
            BranchInfo source, BranchInfo destination, bool isMainMainRuleCreated)
        {
            // Every rule built here is marked user defined, whichever case produced it.
            return new ExpansionRuleData()
            {
                SourceBranch = source,
                DestinationBranch = destination,
                IsMainMainRuleCreated = isMainMainRuleCreated,
                IsUserDefined = true
            };
        }

        static class WorkingBranch
        {
            internal static BranchInfo GetWorkingBranch(
                WorkspaceInfo wkInfo,
                string path,
                out RepositoryInfo workingRepInfo)
            {
                IWorkspaceTreeHandler wkTreeHandler = CmConnection.Get().GetWorkspaceTreeHandler();

                MountPointWithPath mount =
                    wkTreeHandler.GetMountPointFromPath(wkInfo, path);

                if (mount == null)
                {
                    workingRepInfo = null;
                    return null;
                }

                // The out parameter is assigned before the null check, so a caller can still get a
                // repository info when no branch is found.
                workingRepInfo = RepositorySpecResolverProvider.Get().GetRepInfo(mount.RepSpec);

                if (workingRepInfo == null)
                    return null;

                BranchInfo wkBranchInfo = wkTreeHandler.TryGetWorkingBranch(wkInfo, mount);

                if (wkBranchInfo != null)
                    return wkBranchInfo;

                // This is the fallback when the workspace tree reports no working branch for the
                // mount.
                return GetBranchFromWorkingLabel(wkInfo, workingRepInfo, mount, wkTreeHandler);
            }

            static BranchInfo GetBranchFromWorkingLabel(
                WorkspaceInfo wkInfo,
                RepositoryInfo repInfo,
                MountPointWithPath mount,
                IWorkspaceTreeHandler wkTreeHandler)
            {
                // Resolves the branch through the changeset currently loaded in this mount point.
                long loadedChangeset = wkTreeHandler.GetLoadedChangeset(wkInfo, mount);

                BranchInfo changesetWk = ChangesetBranchResolver.GetChangesetBranchInfo(
                    repInfo, loadedChangeset);

                if (changesetWk == null)
                    return null;

                return changesetWk;
            }
        }
    }
}
