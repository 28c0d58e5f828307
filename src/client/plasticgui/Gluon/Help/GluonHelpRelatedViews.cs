/*
 * Maps each Gluon view to a fixed list of help entries and returns the entries related to a given
 * one. The table is built once, when the type initializes, and is not changed afterwards.
 */
using System.Collections.Generic;

using PlasticGui.Help;

namespace PlasticGui.Gluon.Help
{
    public class GluonHelpRelatedViews
    {
        /// <summary>
        /// Returns a copy with the current help removed, so callers can change the result without
        /// touching the shared table. An unknown view gives an empty list, and a help entry that is
        /// not in the list leaves the copy whole. Example: asking from the check-in view with its
        /// only entry yields an empty list.
        /// </summary>
        public static List<HelpEntry> GetRelatedHelp(ViewType view, HelpEntry help)
        {
            if (!mRelatedViews.TryGetValue(view, out List<HelpEntry> relatedHelp))
                return new List<HelpEntry>();

            List<HelpEntry> result = new List<HelpEntry>(relatedHelp);

            result.Remove(help);

            return result;
        }

        private static Dictionary<ViewType, List<HelpEntry>> BuildRelatedViews()
        {
            Dictionary<ViewType, List<HelpEntry>> result = new Dictionary<ViewType, List<HelpEntry>>();

            result.Add(
                ViewType.WorkspaceExplorerView,
                new List<HelpEntry>()
                {
                    HelpEntry.GluonWkExplGeneralHelp,
                    HelpEntry.GluonWkExplTipUseHistory,
                    HelpEntry.GluonWkExplTipUseContextMenu,
                    HelpEntry.GluonWkExplExplainSearch,
                    HelpEntry.PlasticSmartLocksGeneralHelp,
                });

            result.Add(
                ViewType.WorkspaceConfigurationView,
                new List<HelpEntry>()
                {
                    HelpEntry.GluonConfigureNoPreviousConfig,
                    HelpEntry.GluonConfigurePreviousConfig,
                });

            result.Add(
                ViewType.CheckinView,
                new List<HelpEntry>()
                {
                    HelpEntry.GluonPendingChangesOnboarding,
                });

            result.Add(
                ViewType.ChangesetsView,
                new List<HelpEntry>()
                {
                    HelpEntry.GluonChangesetsEmptyState,
                    HelpEntry.GluonChangesetsExplainFilterAndAdvanced,
                });

            return result;
        }

        /// <summary>
        /// Built through BuildRelatedViews at type initialization, so every lookup reads the same
        /// instance.
        /// </summary>
        static readonly Dictionary<ViewType, List<HelpEntry>> mRelatedViews = BuildRelatedViews();
    }
}
