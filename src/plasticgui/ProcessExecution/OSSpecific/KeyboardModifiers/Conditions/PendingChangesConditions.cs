/*
 * Gathers the help conditions for the pending changes view. Get resolves the repository once and
 * adds the view and option conditions. It then appends groups built from the workspace status, the
 * pending merge links and the recorded events. Every condition goes through SecureCondition.Add,
 * so a failing evaluation only drops its own key. The status and merge groups are skipped entirely
 * when their input is null, and the event group reads and refreshes the cached workspace
 * detections using the current UTC time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using PlasticGui.WorkspaceWindow.QueryViews;

namespace PlasticGui.Help.Conditions
{
    public static class PendingChangesConditions
    {
        public static List<Condition> Get(
            GuiHelpEvents events,
            WorkspaceInfo wkInfo,
            WorkspaceStatusResult status,
            IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks,
            PendingMergeLink inProgressMergeLink,
            bool hasAllMergeChangesRequiredError,
            WorkspaceStatusOptions options,
            string currentFilter,
            int viewFilterItemsCount,
            IPlasticAPI api)
        {
            List<Condition> result = new List<Condition>();

            // Fetched before any condition, so repository-empty and lockrules share one spec. An
            // exception here escapes Get, because this call is outside SecureCondition.
            RepositorySpec repSpec = api.GetRepositorySpec(wkInfo);

            //conditions states take precedence for the operations that are dangerous if executed while on that state
            SecureCondition.Add("pendingchanges-merge-in-progress",
                () => MergeInProgressCondition.Evaluate(inProgressMergeLink),
                result);

            SecureCondition.Add("repository-empty",
                () => IsEmptyRepositoryCondition.Evaluate(wkInfo, repSpec, api),
                result);

            SecureCondition.Add("filter-enabled",
                () => !string.IsNullOrEmpty(currentFilter),
                result);

            // Stores the raw count rather than a boolean; a condition value can be any object.
            SecureCondition.Add("view-filter-items-count",
                () => viewFilterItemsCount,
                result);

            SecureCondition.Add("pendingchanges-option-checkouts",
                () => AreFindCheckoutOptionsApplied(options),
                result);

            SecureCondition.Add("pendingchanges-option-localchanges",
                () => AreFindLocalChangesOptionsApplied(options),
                result);

            SecureCondition.Add("lockrules",
                () => HasLockRulesCondition.Evaluate(repSpec, api),
                result);

            // The status, merge and event groups are appended in that order after the direct
            // conditions, so list order follows these calls.
            AddConditionsFromStatus(status, result);
            AddConditionsFromMerge(
                wkInfo, pendingMergeLinks, hasAllMergeChangesRequiredError, result, api);
            // UtcNow is captured once, so every cached workspace condition in this call shares one
            // timestamp.
            AddConditionsFromEvents(events, wkInfo, DateTime.UtcNow, result);

            return result;
        }

        /// <summary>
        /// True if any change is a locally moved item that is not a directory; an empty list yields
        /// false.
        /// </summary>
        internal static bool HasLocallyMovedFiles(List<ChangeInfo> changes)
        {
            return changes.Any(change => IsLocallyMovedFile(change));
        }

        internal static bool HasLocallyMovedDirectories(List<ChangeInfo> changes)
        {
            return changes.Any(change => IsLocallyMovedDirectory(change));
        }

        /// <summary>
        /// Uses ContainsAny, so a change flagged LocallyDeleted alongside other types still counts.
        /// </summary>
        internal static bool HasLocallyDeletedItem(List<ChangeInfo> changes)
        {
            return changes.Any(change =>
                ChangeTypesOperator.ContainsAny(
                    change.ChangeTypes, ChangeTypes.LocallyDeleted));
        }

        /// <summary>
        /// Counts the changes whose types include Private; an empty list gives 0.
        /// </summary>
        internal static int GetPrivateItemsCount(List<ChangeInfo> changes)
        {
            return changes.Where(change =>
                ChangeTypesOperator.ContainsAny(
                    change.ChangeTypes, ChangeTypes.Private)).Count();
        }

        static bool IsLocallyMovedDirectory(ChangeInfo change)
        {
            // Directory counterpart of IsLocallyMovedFile; the two split locally moved changes by
            // IsDirectory.
            return ChangeTypesClassifier.IsInLocallyMovedCategory(change.ChangeTypes)
                && change.IsDirectory;
        }

        static void AddConditionsFromStatus(
            WorkspaceStatusResult status, List<Condition> result)
        {
            // Without a status, none of the count, timing or change-type conditions are added.
            if (status == null)
                return;

            // Each lambda reads status while Add evaluates it, which happens immediately inside
            // the call.
            SecureCondition.Add("view-items-count",
                () => status.Changes.Count,
                result);

            SecureCondition.Add("pendingchanges-with-dotprivates",
                () => HasRenamedPrivateItemsCondition.Evaluate(status),
                result);

            SecureCondition.Add("pendingchanges-with-locally-deleted-items",
                () => HasLocallyDeletedItem(status.Changes),
                result);

            SecureCondition.Add("pendingchanges-with-locally-moved-files",
                () => HasLocallyMovedFiles(status.Changes),
                result);

            SecureCondition.Add("pendingchanges-with-locally-moved-directories",
                () => HasLocallyMovedDirectories(status.Changes),
                result);

            SecureCondition.Add("pendingchanges-privates-count",
                () => GetPrivateItemsCount(status.Changes),
                result);

            SecureCondition.Add("pendingchanges-time",
                () => status.ExecutionTimes.Total,
                result);

            SecureCondition.Add("pendingchanges-moved-calculation-time",
                () => status.ExecutionTimes.ProcessingMoved,
                result);
        }

        internal static bool AreFindCheckoutOptionsApplied(WorkspaceStatusOptions options)
        {
            // Zero means no flags; otherwise any one of the six find flags is enough. Example:
            // FindAdded alone gives true, and FindChanged alone gives false.
            return options != 0 &&
                (
                    options.HasFlag(WorkspaceStatusOptions.FindCheckouts) ||
                    options.HasFlag(WorkspaceStatusOptions.FindAdded) ||
                    options.HasFlag(WorkspaceStatusOptions.FindDeleted) ||
                    options.HasFlag(WorkspaceStatusOptions.FindMoved) ||
                    options.HasFlag(WorkspaceStatusOptions.FindReplaced) ||
                    options.HasFlag(WorkspaceStatusOptions.FindCopied)
                );
        }

        /// <summary>
        /// Pairs the repository of the first root mount point with that mount's pending merge
        /// links.
        /// </summary>
        class RootPendingMergeLinks
        {
            internal readonly RepositorySpec RepSpec;
            internal readonly IList<PendingMergeLink> Links;

            internal RootPendingMergeLinks(
                RepositorySpec repSpec, IList<PendingMergeLink> links)
            {
                RepSpec = repSpec;
                Links = links;
            }
        }

        static void AddConditionsFromMerge(
            WorkspaceInfo wkInfo,
            IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks,
            bool hasAllMergeChangesRequiredError,
            List<Condition> result,
            IPlasticAPI api)
        {
            // With no link map, none of the four merge conditions is added. An empty map still
            // adds all four, each set to false.
            if (pendingMergeLinks == null)
                return;

            // Computed once and captured by all four lambdas. Each later condition short-circuits
            // to false when no merge is in progress, so no API calls are made in that case.
            bool isMergeInProgress = IsMergeInProgress(pendingMergeLinks);

            SecureCondition.Add("pending-merge-links",
                () => isMergeInProgress, result);

            SecureCondition.Add("pendingchanges-with-merged-items",
                () => isMergeInProgress && api.HasWorkspaceMergeChanges(wkInfo), result);

            SecureCondition.Add("pendingchanges-allmergechanges-required",
                () => isMergeInProgress && hasAllMergeChangesRequiredError, result);

            SecureCondition.Add("merge-on-singlebranch",
                () => isMergeInProgress && HasMergeOnSingleBranch(pendingMergeLinks, api),
                result);
        }

        internal static bool AreFindLocalChangesOptionsApplied(WorkspaceStatusOptions options)
        {
            // Same shape as AreFindCheckoutOptionsApplied, but over the local-change flags
            // FindChanged, FindLocallyDeleted and CalculateLocalMoves.
            return options != 0 &&
                (
                    options.HasFlag(WorkspaceStatusOptions.FindChanged) ||
                    options.HasFlag(WorkspaceStatusOptions.FindLocallyDeleted) ||
                    options.HasFlag(WorkspaceStatusOptions.CalculateLocalMoves)
                );
        }

        static void AddConditionsFromEvents(
            GuiHelpEvents events, WorkspaceInfo wkInfo, DateTime now, List<Condition> result)
        {
            SecureCondition.Add("pendingchanges-checkins-count",
                () => events.GetEventCount("pendingchanges-checkin"),
                result);

            // These calls read and write cached per-workspace results in events, so evaluating
            // them refreshes any cache entry older than the limit.
            SecureCondition.Add("workspace-unity",
                () => UnityConditions.IsUnityWorkspace(wkInfo.ClientPath, events, now),
                result);

            SecureCondition.Add("ignorerules-unity",
                () => UnityConditions.AreAllIgnoredRulesDefined(wkInfo, events, now),
                result);

            SecureCondition.Add("workspace-visualstudio",
                () => VisualStudioConditions.IsVisualStudioWorkspace(wkInfo.ClientPath, events, now),
                result);

            SecureCondition.Add("ignorerules-visualstudio",
                () => VisualStudioConditions.AreAllIgnoredRulesDefined(wkInfo, events, now),
                result);
        }

        static bool IsMergeInProgress(
            IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks)
        {
            RootPendingMergeLinks rootPendingMergeLinks = GetRootPendingMergeLinks(
                pendingMergeLinks);
            // In progress only when a root mount point exists in the map and has at least one
            // link.
            return rootPendingMergeLinks != null && rootPendingMergeLinks.Links.Count > 0;
        }

        static bool IsLocallyMovedFile(ChangeInfo change)
        {
            return ChangeTypesClassifier.IsInLocallyMovedCategory(change.ChangeTypes)
                && !change.IsDirectory;
        }

        static bool HasMergeOnSingleBranch(
            IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks,
            IPlasticAPI api)
        {
            RootPendingMergeLinks rootPendingMergeLinks = GetRootPendingMergeLinks(
                pendingMergeLinks);
            // Looks up the root entry again instead of reusing the lookup from IsMergeInProgress;
            // no root or no links gives false.
            if (rootPendingMergeLinks == null || rootPendingMergeLinks.Links.Count == 0)
                return false;

            foreach (PendingMergeLink link in rootPendingMergeLinks.Links)
            {
                // Stops at the first link whose base and source changesets are on the same branch.
                if (IsSingleBranchMerge(rootPendingMergeLinks.RepSpec, link, api))
                    return true;
            }

            return false;
        }

        static RootPendingMergeLinks GetRootPendingMergeLinks(
            IDictionary<MountPoint,
            IList<PendingMergeLink>> pendingMergeLinks)
        {
            // Only mounts flagged as workspace root or root qualify. FirstOrDefault takes
            // whichever comes first in the dictionary's enumeration order, or null when none
            // qualifies.
            return pendingMergeLinks
                .Where(entry => entry.Key.Id.IsWorkspaceRoot || entry.Key.Id.IsRoot)
                .Select(entry => new RootPendingMergeLinks(entry.Key.RepSpec, entry.Value))
                .FirstOrDefault();
        }

        static bool IsSingleBranchMerge(
            RepositorySpec repSpec, PendingMergeLink link, IPlasticAPI api)
        {
            // Makes two API lookups per link; if either changeset is missing, the link counts as
            // not single-branch.
            ChangesetInfo baseChangesetInfo = api.GetChangesetInfoFromId(
                repSpec, link.BaseChangesetId);

            ChangesetInfo sourceChangesetInfo = api.GetChangesetInfoFromId(
                repSpec, link.SourceChangesetId);

            if (baseChangesetInfo == null || sourceChangesetInfo == null)
                return false;

            // Example: base changeset on branch 5 and source on branch 5 gives true; a source on
            // branch 7 gives false.
            return baseChangesetInfo.BranchId == sourceChangesetInfo.BranchId;
        }
    }
}
