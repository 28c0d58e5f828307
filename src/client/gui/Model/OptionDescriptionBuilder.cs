/*
 * Produces the tooltip or label text for a GUI option. The private overload maps each option to a
 * localized string, and the public one fills that string's placeholders with the caller's
 * arguments through string.Format. Options without a case get an empty template, so they format to
 * an empty string.
 */
using Codice.CM.Common;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class OptionDescriptionBuilder
    {
        /// <summary>
        /// string.Format ignores extra arguments beyond the template's placeholders, but a
        /// placeholder index with no matching argument throws FormatException, so callers must pass
        /// as many arguments as the localized text expects.
        /// </summary>
        public static string GetDescription(GUIOption option, params object[] args)
        {
            return string.Format(
                GetDescription(option),
                args);
        }

        /// <summary>
        /// Each case returns the localized text unformatted; placeholders are resolved only by the
        /// public overload.
        /// </summary>
        static string GetDescription(GUIOption option)
        {
            switch (option)
            {
                case GUIOption.SrcFileSelection:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipSrcFileSelection);
                case GUIOption.DstFileSelection:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipDstFileSelection);
                case GUIOption.BaseFileSelection:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipBaseFileSelection);
                // The result text box reuses the save menu entry's text, so rewording that entry
                // also changes this option's text.
                case GUIOption.ResultTextBox:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.MergeToolMenuSave);
                case GUIOption.RestartMergeOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipMergeRestart);
                case GUIOption.RunTextMergeOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipRunTextMerge);
                case GUIOption.ShowMergeInfoOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipMergeInfo);
                case GUIOption.VisualMergeWindow:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipMergeToolSelection);
                case GUIOption.ProcessAllMerges:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipProcessAllMerges);
                case GUIOption.VisualDiffWindow:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipDiffToolSelection);
                case GUIOption.RestartDiffOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipDiffRestrart);
                case GUIOption.RunTextDiffOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipRunTextDiff);
                case GUIOption.Diff:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticDiffLabel);
                case GUIOption.ExplainMoveMove:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticExplainMoveMove);
                case GUIOption.PendingConflictsTab:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticPendingConflictsTabLabel);
                case GUIOption.SrcDiffTab:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticSrcDiffTab);
                case GUIOption.DstDiffTab:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticDstDiffTab);
                // Save-and-exit uses a different key from the result text box, so the two texts
                // can differ.
                case GUIOption.SaveAndExit:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.MergeSaveResult);
                case GUIOption.DisplayConfigurationWindow:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.Configuration);
                case GUIOption.DisplayAboutWindow:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.About);
                case GUIOption.VisualDiffOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipDiffTool);
                // Hide, show and group unchanged each have their own key, so the three selection
                // states read differently.
                case GUIOption.HideUnchangedSelection:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.HideUnchanged);
                case GUIOption.ShowUnchangedSelection:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.ShowUnchanged);
                case GUIOption.GroupUnchangedSelection:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.GroupUnchanged);
                case GUIOption.ZoomInOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipDiffToolZoomIn);
                case GUIOption.ZoomOutOption:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.SemanticToolTipDiffToolZoomOut);
                case GUIOption.VisualDiffControl:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.VisualDiffControl);
                case GUIOption.KeepSource:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.KeepSource);
                case GUIOption.KeepDestination:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.KeepDestination);
                case GUIOption.KeepBoth:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.KeepBoth);
                case GUIOption.Rename:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.Rename);
                case GUIOption.Merge:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.Merge);
                case GUIOption.TwoWayMerge:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.TwoWayMerge);
                case GUIOption.MultifileCurrentFilePanel:
                    return SemanticLocalization.GetString(SemanticLocalization.Name.MultifileCurrentFilePanel);
                // Any GUIOption value without a case here falls through to an empty string, which
                // shows no text and needs no arguments.
                default:
                    return string.Empty;
            }
        }
    }
}
