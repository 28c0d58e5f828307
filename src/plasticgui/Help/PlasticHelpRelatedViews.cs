/*
 * Maps each view type to the help entries that belong to it, in a dictionary built once when the
 * class is first used. GetRelatedHelp returns a view's entries minus the one currently shown, for
 * offering related help. Some entries, such as the filter help for query views and the first-time
 * pending changes entries, belong to several views.
 */
using System.Collections.Generic;

namespace PlasticGui.Help
{
    public class PlasticHelpRelatedViews
    {
        /// <summary>
        /// A view with no mapping gives an empty list. Remove drops only the first match and does
        /// nothing if help is not listed. For example, BranchExplorerView with BrExTipUseTheSearch
        /// yields the other five BrEx entries in their listed order.
        /// </summary>
        public static List<HelpEntry> GetRelatedHelp(ViewType view, HelpEntry help)
        {
            List<HelpEntry> relatedHelp;

            if (!mRelatedViews.TryGetValue(view, out relatedHelp))
                return new List<HelpEntry>();

            // Copies the list so that removing the current entry never changes the shared list.
            List<HelpEntry> result = new List<HelpEntry>(relatedHelp);
            result.Remove(help);

            return result;
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each view type may appear only once here; a
        /// throw would fail the static initializer of mRelatedViews.
        /// </summary>
        private static Dictionary<ViewType, List<HelpEntry>> BuildRelatedViews()
        {
            Dictionary<ViewType, List<HelpEntry>> result =
                new Dictionary<ViewType, List<HelpEntry>>();

            // Besides its own entries, the workspace explorer also lists the smart locks help and
            // both first-time pending changes entries.
            result.Add(ViewType.WorkspaceExplorerView, new List<HelpEntry>() {
                    HelpEntry.PlasticWkExplGeneralHelp,
                    HelpEntry.PlasticWkExplExplainSearch,
                    HelpEntry.PlasticWkExplPendingChangesUnityFirstTime,
                    HelpEntry.PlasticWkExplPendingChangesVisualStudioFirstTime,
                    HelpEntry.PlasticSmartLocksGeneralHelp,
                });

            result.Add(ViewType.PendingChangesView, new List<HelpEntry>() {
                    HelpEntry.PlasticPendingChangesOnboarding,
                    HelpEntry.PlasticWkExplPendingChangesUnityFirstTime,
                    HelpEntry.PlasticWkExplPendingChangesVisualStudioFirstTime,
                });

            result.Add(ViewType.BranchExplorerView, new List<HelpEntry>() {
                    HelpEntry.BrExGeneralIntro,
                    HelpEntry.BrExTipUseContextMenu,
                    HelpEntry.BrExTipOnlyRelevant,
                    HelpEntry.BrExTipFilterBranches,
                    HelpEntry.BrExTipCustomColors,
                    HelpEntry.BrExTipUseTheSearch,
                });

            // The query views (labels, branches, changesets, attributes and shelves) each pair
            // their own empty-state entry with the shared filter help.
            result.Add(ViewType.LabelsView, new List<HelpEntry>() {
                    HelpEntry.PlasticLabelsEmptyState,
                    HelpEntry.PlasticQueryViewsExplainFilterAndAdvanced,
                });

            result.Add(ViewType.BranchesView, new List<HelpEntry>() {
                    HelpEntry.PlasticBranchesEmptyState,
                    HelpEntry.PlasticQueryViewsExplainFilterAndAdvanced,
                });

            result.Add(ViewType.ChangesetsView, new List<HelpEntry>() {
                    HelpEntry.PlasticChangesetsEmptyState,
                    HelpEntry.PlasticQueryViewsExplainFilterAndAdvanced,
                });

            result.Add(ViewType.AttributesView, new List<HelpEntry>() {
                    HelpEntry.PlasticAttributesEmptyState,
                    HelpEntry.PlasticQueryViewsExplainFilterAndAdvanced,
                });

            result.Add(ViewType.ShelvesView, new List<HelpEntry>() {
                    HelpEntry.PlasticShelvesEmptyState,
                    HelpEntry.PlasticQueryViewsExplainFilterAndAdvanced,
                });

            result.Add(ViewType.RepositoriesView, new List<HelpEntry>() {
                    HelpEntry.PlasticReposExplained,
                });

            result.Add(ViewType.WorkspacesView, new List<HelpEntry>() {
                    HelpEntry.PlasticWorkspacesExplained,
                });

            result.Add(ViewType.SyncView, new List<HelpEntry>() {
                    HelpEntry.PlasticSyncViewGeneralHelp,
                });

            result.Add(ViewType.CloudView, new List<HelpEntry>() {
                    HelpEntry.PlasticCloudEditionGeneralHelp,
                });

            result.Add(ViewType.MergeView, new List<HelpEntry>() {
                    HelpEntry.PlasticMergeGeneralHelp,
                });

            // The merge request window lists the code review entries.
            result.Add(ViewType.MergeRequestWindow, new List<HelpEntry>() {
                    HelpEntry.CodeReviewWindowGeneralHelp,
                    HelpEntry.CodeReviewWindowNewComment,
                    HelpEntry.CodeReviewWindowWithPendingComments,
                });

            return result;
        }

        private static readonly Dictionary<ViewType, List<HelpEntry>> mRelatedViews = BuildRelatedViews();
    }
}
