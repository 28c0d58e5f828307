/*
 * Asks the user to confirm actions that clear a view's query or filters. Each prompt is a warning
 * with a continue button, a cancel button and a don't-ask-again checkbox. A prompt is skipped,
 * returning true, when its flag in the global GUI configuration is off. Cancelling returns false,
 * and confirming with the box ticked turns the flag off and saves the configuration. The branches
 * and changesets entry points choose a prompt from what changed, and the date filter and
 * show-hidden prompts all read and write one shared flag.
 */
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Utils;
using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.Filters
{
    public static class FilterWarningDialog
    {
        /// <summary>
        /// True means the filters may be reset. Any response other than Cancel counts as consent.
        /// </summary>
        public static bool UserWantsToResetFilters()
        {
            if (!PlasticGuiConfig.Get().Configuration.ShowExecuteQueryClearsFilterWarning)
                return true;

            bool applyClicked;
            GuiMessageResponseButton response = GuiMessage.ShowQuestionWithCheckBox(
                PlasticLocalization.GetString(PlasticLocalization.Name.ExecuteQueryClearsFiltersWarningTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ExecuteQueryClearsFiltersWarningMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.ExecuteQueryClearsFiltersWarningPositiveButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                string.Empty,
                GuiMessageType.Warning,
                new MultiLinkLabelData(PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgain)),
                out applyClicked);

            if (response == GuiMessageResponseButton.Cancel)
                return false;

            // The checkbox choice is stored only on confirmation, so cancelling with the box
            // ticked still shows the warning next time.
            if (applyClicked)
            {
                PlasticGuiConfig.Get().Configuration.ShowExecuteQueryClearsFilterWarning = false;
                PlasticGuiConfig.Get().Save();
            }

            return true;
        }

        /// <summary>
        /// The date filter change is checked first, so when both flags are true only the date
        /// filter prompt appears and its answer decides. With neither flag set there is nothing to
        /// clear, and the result is true.
        /// </summary>
        public static bool UserWantsToResetQueryForBranchesView(
            bool dateFilterChanged, bool showHiddenBranchesChanged)
        {
            if (dateFilterChanged)
                return UserWantsToResetQueryAfterChangingDateFilter();

            if (showHiddenBranchesChanged)
                return UserWantsToResetQueryAfterChangingShowHiddenBranches();

            return true;
        }

        /// <summary>
        /// Uses the same precedence as the branches variant. For example, dateFilterChanged false
        /// with showHiddenChangesetsChanged true shows only the hidden changesets prompt.
        /// </summary>
        public static bool UserWantsToResetQueryForChangesetsView(
            bool dateFilterChanged, bool showHiddenChangesetsChanged)
        {
            if (dateFilterChanged)
                return UserWantsToResetQueryAfterChangingDateFilter();

            if (showHiddenChangesetsChanged)
                return UserWantsToResetQueryAfterChangingShowHiddenChangesets();

            return true;
        }

        public static bool UserWantsToResetQueryAfterChangingDateFilter()
        {
            if (!PlasticGuiConfig.Get().Configuration.ShowApplyDateFilterClearsQueryWarning)
                return true;

            bool applyClicked;
            GuiMessageResponseButton response = GuiMessage.ShowQuestionWithCheckBox(
                PlasticLocalization.GetString(PlasticLocalization.Name.ClearQueryWarningTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ApplyDateFilterClearsQueryWarningMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.ApplyDateFilterClearsQueryWarningMessagePositiveButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                string.Empty,
                GuiMessageType.Warning,
                new MultiLinkLabelData(PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgain)),
                out applyClicked);

            if (response == GuiMessageResponseButton.Cancel)
                return false;

            if (applyClicked)
            {
                PlasticGuiConfig.Get().Configuration.ShowApplyDateFilterClearsQueryWarning = false;
                PlasticGuiConfig.Get().Save();
            }

            return true;
        }

        /// <summary>
        /// Reads and clears ShowApplyDateFilterClearsQueryWarning rather than a flag of its own.
        /// Ticking don't-ask-again here therefore also silences the date filter prompt and the
        /// hidden changesets prompt.
        /// </summary>
        static bool UserWantsToResetQueryAfterChangingShowHiddenBranches()
        {
            if (!PlasticGuiConfig.Get().Configuration.ShowApplyDateFilterClearsQueryWarning)
                return true;

            bool applyClicked;
            GuiMessageResponseButton response = GuiMessage.ShowQuestionWithCheckBox(
                PlasticLocalization.GetString(PlasticLocalization.Name.ClearQueryWarningTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ChangingShowHiddenBranchesClearsQueryWarningMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.ContinueButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                string.Empty,
                GuiMessageType.Warning,
                new MultiLinkLabelData(PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgain)),
                out applyClicked);

            if (response == GuiMessageResponseButton.Cancel)
                return false;

            if (applyClicked)
            {
                PlasticGuiConfig.Get().Configuration.ShowApplyDateFilterClearsQueryWarning = false;
                PlasticGuiConfig.Get().Save();
            }

            return true;
        }

        /// <summary>
        /// Follows the same flow as the hidden branches prompt, with its own message and the same
        /// shared warning flag.
        /// </summary>
        static bool UserWantsToResetQueryAfterChangingShowHiddenChangesets()
        {
            if (!PlasticGuiConfig.Get().Configuration.ShowApplyDateFilterClearsQueryWarning)
                return true;

            bool applyClicked;
            GuiMessageResponseButton response = GuiMessage.ShowQuestionWithCheckBox(
                PlasticLocalization.GetString(PlasticLocalization.Name.ClearQueryWarningTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ChangingShowHiddenChangesetsClearsQueryWarningMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.ContinueButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                string.Empty,
                GuiMessageType.Warning,
                new MultiLinkLabelData(PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgain)),
                out applyClicked);

            if (response == GuiMessageResponseButton.Cancel)
                return false;

            if (applyClicked)
            {
                PlasticGuiConfig.Get().Configuration.ShowApplyDateFilterClearsQueryWarning = false;
                PlasticGuiConfig.Get().Save();
            }

            return true;
        }
    }
}
