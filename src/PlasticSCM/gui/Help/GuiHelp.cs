/*
 * Chooses a contextual help entry for a view. ForPlastic builds, for each view, an ordered list of
 * rules, each pairing a HelpEntry with a predicate over a dictionary of condition values.
 * GetEntryFromView turns the caller's conditions into that dictionary, walks the view's rules in
 * insertion order, skips entries the caller has suppressed, and returns the first entry whose
 * predicate holds, or HelpEntry.None. The predicates read values only through Is, Number and Text,
 * which turn missing or mistyped values into false, 0 or null, so a rule never fails on an absent
 * key. The order of the Add calls is the priority order.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui.Help
{
    public class GuiHelp
    {
        /// <summary>
        /// Within each view, narrower conditions are added before broader ones that would also
        /// match. For example, GluonWkExplFullEmpty needs both workspace-empty and
        /// repository-empty, so it must come before GluonWkExplSuggestConfigure, which needs only
        /// workspace-empty. If the two were swapped, the first entry could only be reached when the
        /// second is suppressed.
        /// </summary>
        public static GuiHelp ForPlastic()
        {
            GuiHelp result = new GuiHelp();

            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplFullEmpty, c => IsGluon(c) && Is(c, "workspace-empty") && Is(c, "repository-empty"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplNewAddedFilesInRepo, c => IsGluon(c) && Is(c, "new-files-to-download"));
            // Number returns 0 for a missing key, so an absent count never passes the "> 0" test.
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplExplainUpdate, c => IsGluon(c) && Number(c, "gluon-ouf-of-date-items-count") > 0);
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplSuggestConfigure, c => IsGluon(c) && Is(c, "workspace-empty"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplTipUseContextMenu, c => IsGluon(c) && Number(c, "gluon-wkexpl-contexmenu-count") == 0);
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplTipUseHistory, c => IsGluon(c) && Number(c, "history-items-clicked-count") == 0);
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplExplainSearch, c => IsGluon(c) && Number(c, "gluon-wkexpl-search-count") == 0);
            // This rule holds for every Gluon workspace, so the Plastic rules below are reached
            // for Gluon only when the earlier Gluon entries, this one included, are suppressed or
            // fail.
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.GluonWkExplGeneralHelp, c => IsGluon(c));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticWkExplFullEmpty, c => Is(c, "workspace-empty") && Is(c, "repository-empty"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticWkExplRunUpdate, c => Is(c, "workspace-empty") && !Is(c, "workspace-is-updated-from-items-view"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticWkExplWorkingOnChangeset, c => Is(c, "working-on-changeset"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticWkExplPendingChangesUnityFirstTime, c => Is(c, "workspace-unity") && !Is(c, "ignorerules-unity"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticWkExplPendingChangesVisualStudioFirstTime, c => Is(c, "workspace-visualstudio") && !Is(c, "ignorerules-visualstudio"));
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticSmartLocksGeneralHelp, c => !Is(c, "lockrules") && Number(c, "wkexpl-checkouts-count") > 0);
            // Catch-all, so this view yields an entry unless every rule's entry is suppressed.
            result.Add(ViewType.WorkspaceExplorerView, HelpEntry.PlasticWkExplGeneralHelp, c => true);

            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMergeInProgress, c => Is(c, "pendingchanges-merge-in-progress"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesAllMergeChangesRequired, c => Is(c, "pendingchanges-allmergechanges-required"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMergeSingleBranch, c => Is(c, "merge-on-singlebranch"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMerge, c => Is(c, "pendingchanges-with-merged-items"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMergeEmpty, c => Is(c, "pending-merge-links"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesFrustrationFilter, c => Is(c, "filter-enabled") && Number(c, "view-filter-items-count") == 0);
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticWkExplPendingChangesUnityFirstTime, c => Is(c, "workspace-unity") && !Is(c, "ignorerules-unity"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticWkExplPendingChangesVisualStudioFirstTime, c => Is(c, "workspace-visualstudio") && !Is(c, "ignorerules-visualstudio"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesDotPrivate, c => Is(c, "pendingchanges-with-dotprivates"));
            // The test is strict, so 1001 privates trigger this entry and 1000 do not.
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesSlowTooManyPrivates, c => Number(c, "pendingchanges-privates-count") > MANY_PRIVATES);
            // Times are compared in milliseconds: a TimeSpan of 12 seconds gives 12000, which
            // exceeds SLOW_MS.
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesSlowMoveCalculation, c => Number(c, "pendingchanges-moved-calculation-time") > SLOW_MS);
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesSlowFindChanges, c => Number(c, "pendingchanges-time") > SLOW_MS);
            // The rule needing both moved files and moved directories precedes the two single-kind
            // rules, each of which would also match that case.
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMovedFilesAndDirectories, c => Is(c, "pendingchanges-with-locally-moved-files") && Is(c, "pendingchanges-with-locally-moved-directories"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMovedOnlyFiles, c => Is(c, "pendingchanges-with-locally-moved-files"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesMovedOnlyDirectories, c => Is(c, "pendingchanges-with-locally-moved-directories"));
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesAddedDeleted, c => Is(c, "pendingchanges-with-locally-deleted-items") && Number(c, "pendingchanges-privates-count") > 0);
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesOptionWarningCheckouts, c => !Is(c, "pendingchanges-option-localchanges") && Is(c, "pendingchanges-option-checkouts"));
            // This view has no catch-all, so it can return None.
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesEmptyState, c => Number(c, "view-items-count") == 0);
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesOnboarding, c => Number(c, "pendingchanges-checkins-count") == 0);
            result.Add(ViewType.PendingChangesView, HelpEntry.PlasticPendingChangesWithAdded, c => Number(c, "pendingchanges-privates-count") > 0);

            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesFrustrationFilter, c => Is(c, "filter-enabled") && Number(c, "view-filter-items-count") == 0);
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesSlowTooManyPrivates, c => Number(c, "pendingchanges-privates-count") > MANY_PRIVATES);
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesSlowMoveCalculation, c => Number(c, "pendingchanges-moved-calculation-time") > SLOW_MS);
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesSlowFindChanges, c => Number(c, "pendingchanges-time") > SLOW_MS);
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesMovedFilesAndDirectories, c => Is(c, "pendingchanges-with-locally-moved-files") && Is(c, "pendingchanges-with-locally-moved-directories"));
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesMovedOnlyFiles, c => Is(c, "pendingchanges-with-locally-moved-files"));
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesMovedOnlyDirectories, c => Is(c, "pendingchanges-with-locally-moved-directories"));
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesOptionWarningCheckouts, c => !Is(c, "pendingchanges-option-localchanges") && Is(c, "pendingchanges-option-checkouts"));
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesEmptyState, c => Number(c, "view-items-count") == 0);
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesOnboarding, c => Number(c, "pendingchanges-checkins-count") == 0);
            result.Add(ViewType.CheckinView, HelpEntry.GluonPendingChangesWithAdded, c => Number(c, "pendingchanges-privates-count") > 0);

            // GluonConfigureNoPreviousConfig is chosen when the repository is not empty and the
            // workspace is not configured, or when the earlier entries are suppressed.
            result.Add(ViewType.WorkspaceConfigurationView, HelpEntry.GluonConfigureEmpty, c => Is(c, "repository-empty"));
            result.Add(ViewType.WorkspaceConfigurationView, HelpEntry.GluonConfigurePreviousConfig, c => Is(c, "gluon-workspace-is-configured"));
            result.Add(ViewType.WorkspaceConfigurationView, HelpEntry.GluonConfigureNoPreviousConfig, c => true);

            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExEmptyRepo, c => Is(c, "repository-empty"));
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExNoDataFound, c => Is(c, "brex-no-data-found"));
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExSlowRangeTooBig, c => Number(c, "brex-time") > SLOW_MS);
            // An open count of 0, including a missing key, or 1 shows the intro.
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExGeneralIntro, c => Number(c, "brex-open-count") <= 1);
            // This needs more than MANY_BRANCHES non-relevant branches, so 51 or more.
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExTipOnlyRelevant, c => !Is(c, "brex-only-relevants-option-enabled") && Number(c, "brex-nonrelevant-count") > MANY_BRANCHES);
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExTipFilterBranches, c => Number(c, "brex-filterbranches-count") == 0 && Number(c, "brex-branches-count") > MANY_BRANCHES);
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExTipUseContextMenu, c => Number(c, "brex-contexmenu-count") == 0);
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExTipUseTheSearch, c => Number(c, "brex-search-count") == 0);
            result.Add(ViewType.BranchExplorerView, HelpEntry.BrExTipCustomColors, c => Number(c, "brex-customcolors-count") == 0);

            // Each query view gets the same four rules from AddQueryView; only the empty-state
            // entry differs.
            AddQueryView(result, ViewType.LabelsView, HelpEntry.PlasticLabelsEmptyState);
            AddQueryView(result, ViewType.BranchesView, HelpEntry.PlasticBranchesEmptyState);
            AddQueryView(result, ViewType.ChangesetsView, HelpEntry.PlasticChangesetsEmptyState);
            AddQueryView(result, ViewType.AttributesView, HelpEntry.PlasticAttributesEmptyState);
            AddQueryView(result, ViewType.ShelvesView, HelpEntry.PlasticShelvesEmptyState);

            result.Add(ViewType.RepositoriesView, HelpEntry.PlasticFrustrationFilterEnabled, c => Is(c, "filter-enabled") && Number(c, "view-items-count") == 0);
            result.Add(ViewType.RepositoriesView, HelpEntry.PlasticReposExplained, c => true);
            result.Add(ViewType.WorkspacesView, HelpEntry.PlasticFrustrationFilterEnabled, c => Is(c, "filter-enabled") && Number(c, "view-items-count") == 0);
            result.Add(ViewType.WorkspacesView, HelpEntry.PlasticWorkspacesExplained, c => true);

            // Text returns null for a missing or non-string value, and IsNullOrEmpty treats that
            // as no organization.
            result.Add(ViewType.CloudView, HelpEntry.PlasticCloudEmptyOrganization, c => Number(c, "view-items-count") == 0 && !string.IsNullOrEmpty(Text(c, "cloud-organization-name")));
            result.Add(ViewType.CloudView, HelpEntry.PlasticCloudEditionGeneralHelp, c => !Is(c, "team-enterprise-edition"));
            result.Add(ViewType.CloudView, HelpEntry.PlasticCloudExplained, c => true);

            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeServerSideMergeFinished, c => Is(c, "server-side-merge") && Is(c, "merge-finished"));
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeRecursiveMergeDetected, c => Is(c, "recursive-merge"));
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeWithDirectoryConflicts, c => Number(c, "merge-directory-conflicts-count") > 0);
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeWithConflicts, c => Number(c, "merge-conflicts-count") > 0);
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeIncomingFromCheckin, c => Is(c, "incoming-changes-from-checkin"));
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeIncomingFromUpdate, c => Is(c, "incoming-changes-from-update"));
            // This is reached only after the conflict and incoming-change rules have failed.
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeNoConflicts, c => !Is(c, "merge-finished"));
            result.Add(ViewType.MergeView, HelpEntry.PlasticMergeGeneralHelp, c => true);

            result.Add(ViewType.SyncView, HelpEntry.PlasticSyncDistributedCloudProject, c => Is(c, "distributed-cloud-project"));
            // SyncView has no catch-all, so it can return None.
            result.Add(ViewType.SyncView, HelpEntry.PlasticSyncViewGeneralHelp, c => Number(c, "sync-open-count") <= 1);

            result.Add(ViewType.MergeRequestWindow, HelpEntry.CodeReviewWindowWithPendingComments, c => Is(c, "codereview-with-pending-comments") && !Is(c, "is-reviewer"));
            result.Add(ViewType.MergeRequestWindow, HelpEntry.CodeReviewWindowNewComment, c => Is(c, "is-reviewer") && Number(c, "codereview-new-comment-count") == 0);
            result.Add(ViewType.MergeRequestWindow, HelpEntry.CodeReviewWindowGeneralHelp, c => true);

            return result;
        }

        /// <summary>
        /// The now parameter is not read here. Both suppression sets may be null, in which case
        /// nothing is skipped for that reason.
        /// </summary>
        public HelpEntry GetEntryFromView(
            ViewType view,
            List<Condition> conditions,
            DateTime now,
            HashSet<HelpEntry> dontShowAgain,
            HashSet<HelpEntry> alreadySeen)
        {
            Dictionary<string, object> values = ToDictionary(conditions);

            // Example: WorkspaceExplorerView with workspace-gluon and workspace-empty both true.
            // GluonWkExplFullEmpty fails because repository-empty is missing, and the next rule
            // fails because new-files-to-download is missing. The out-of-date rule fails because
            // the missing count gives 0. GluonWkExplSuggestConfigure then applies and is returned.
            foreach (Rule rule in GetRules(view))
            {
                // An entry marked don't-show-again is skipped even if its condition holds.
                if (dontShowAgain != null && dontShowAgain.Contains(rule.Entry))
                    continue;

                // An already-seen entry is skipped unless IsFrustration() is true for it, so
                // frustration entries can be shown again.
                if (alreadySeen != null && alreadySeen.Contains(rule.Entry) &&
                    !rule.Entry.IsFrustration())
                    continue;

                if (rule.Applies(values))
                    return rule.Entry;
            }

            // None is returned when no rule applies, or when the view has no rules.
            return HelpEntry.None;
        }

        /// <summary>
        /// Passing null for both sets suppresses nothing, so the help button returns the first
        /// matching rule even if it was seen or dismissed.
        /// </summary>
        public HelpEntry GetEntryFromHelpButton(
            ViewType view,
            List<Condition> conditions,
            DateTime now)
        {
            return GetEntryFromView(view, conditions, now, null, null);
        }

        /// <summary>
        /// Adds the four rules shared by query views. Both frustration rules come before the
        /// empty-state rule, because that rule matches any empty view and would otherwise hide
        /// them; the explanation is the catch-all.
        /// </summary>
        static void AddQueryView(GuiHelp help, ViewType view, HelpEntry emptyState)
        {
            help.Add(view, HelpEntry.PlasticQueryViewsFrustrationCustomQuery, c => Is(c, "custom-query") && Number(c, "view-items-count") == 0);
            help.Add(view, HelpEntry.PlasticFrustrationFilterEnabled, c => Is(c, "filter-enabled") && Number(c, "view-items-count") == 0);
            help.Add(view, emptyState, c => Number(c, "view-items-count") == 0);
            help.Add(view, HelpEntry.PlasticQueryViewsExplainFilterAndAdvanced, c => true);
        }

        /// <summary>
        /// Creates the view's list on first use and appends to it, so call order is priority. The
        /// same entry may be added twice for a view; the first rule that matches wins.
        /// </summary>
        void Add(ViewType view, HelpEntry entry, Func<Dictionary<string, object>, bool> applies)
        {
            List<Rule> rules;

            if (!mRules.TryGetValue(view, out rules))
            {
                rules = new List<Rule>();
                mRules.Add(view, rules);
            }

            rules.Add(new Rule(entry, applies));
        }

        List<Rule> GetRules(ViewType view)
        {
            List<Rule> rules;
            // For a view with no rules, a fresh empty list is returned and nothing is stored in
            // mRules.
            return mRules.TryGetValue(view, out rules) ? rules : new List<Rule>();
        }

        /// <summary>
        /// A null list gives an empty dictionary, so every Is returns false and every Number
        /// returns 0. With duplicate keys, the later condition wins.
        /// </summary>
        static Dictionary<string, object> ToDictionary(List<Condition> conditions)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            if (conditions == null)
                return result;

            foreach (Condition condition in conditions)
                result[condition.Key] = condition.Value;

            return result;
        }

        static bool IsGluon(Dictionary<string, object> c)
        {
            // The context-menu count key marks Gluon just by being present, whatever its value,
            // even 0 or null.
            return Is(c, "workspace-gluon") || c.ContainsKey("gluon-wkexpl-contexmenu-count");
        }

        static bool Is(Dictionary<string, object> c, string key)
        {
            object value;
            // Only a boxed bool true counts; the string "true" or the number 1 gives false.
            return c.TryGetValue(key, out value) && value is bool && (bool)value;
        }

        /// <summary>
        /// A missing or null value gives 0. A TimeSpan gives its total milliseconds, so 1.5 seconds
        /// becomes 1500.
        /// </summary>
        static double Number(Dictionary<string, object> c, string key)
        {
            object value;

            if (!c.TryGetValue(key, out value) || value == null)
                return 0;

            if (value is TimeSpan)
                return ((TimeSpan)value).TotalMilliseconds;

            // Other IConvertible values are converted, so a bool true becomes 1. Strings are not
            // parsed and DateTime values are not converted; both give 0.
            return value is IConvertible && !(value is string) && !(value is DateTime) ?
                Convert.ToDouble(value) : 0;
        }

        static string Text(Dictionary<string, object> c, string key)
        {
            object value;
            // A present value that is not a string gives null through the "as" cast.
            return c.TryGetValue(key, out value) ? value as string : null;
        }

        /// <summary>
        /// Pairs a help entry with the predicate that decides whether it applies.
        /// </summary>
        class Rule
        {
            internal readonly HelpEntry Entry;

            internal Rule(HelpEntry entry, Func<Dictionary<string, object>, bool> applies)
            {
                Entry = entry;
                mApplies = applies;
            }

            internal bool Applies(Dictionary<string, object> values)
            {
                return mApplies(values);
            }

            readonly Func<Dictionary<string, object>, bool> mApplies;
        }

        /// <summary>
        /// Rule lists per view, each kept in insertion order, which is the priority order.
        /// </summary>
        readonly Dictionary<ViewType, List<Rule>> mRules =
            new Dictionary<ViewType, List<Rule>>();

        /// <summary>
        /// Counts are compared with a strict "&gt;", so each threshold value itself does not
        /// trigger.
        /// </summary>
        const int MANY_PRIVATES = 1000;
        const int MANY_BRANCHES = 50;
        /// <summary>
        /// SLOW_MS is in milliseconds, which is 10 seconds.
        /// </summary>
        const double SLOW_MS = 10000;
    }
}
