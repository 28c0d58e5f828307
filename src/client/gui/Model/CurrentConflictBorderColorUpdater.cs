/*
 * Colors the borders of the current conflict's declaration blocks in the source, base and
 * destination text boxes, using the manual-conflict color while anything is unresolved and the
 * solved color otherwise. Only the text regions at a range's start and end lines are changed, and
 * missing ranges or regions are skipped.
 */
using Codice.CM.Client.Differences.Graphic;
using XDiffGui.Drawing;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class CurrentConflictBorderColorUpdater
    {
        public static void UpdateBorderColor(
            TextBoxDrawingInfo srcTextBoxDrawingInfo,
            TextBoxDrawingInfo baseTextBoxDrawingInfo,
            TextBoxDrawingInfo dstTextBoxDrawingInfo,
            CurrentConflictContributorDeclarationRanges contributorRanges,
            bool hasUnsolvedConflicts)
        {
            var borderColor = hasUnsolvedConflicts ?
                ColorConfiguration.Value.MergeManualConflictColor :
                ColorConfiguration.Value.MergeManualSolvedConflictColor;

            UpdateBorderColor(srcTextBoxDrawingInfo, contributorRanges.Source, borderColor);
            // The base box gets two ranges, one paired with each contributor, and both are painted
            // on the same drawing info.
            UpdateBorderColor(baseTextBoxDrawingInfo, contributorRanges.BaseFromSource, borderColor);
            UpdateBorderColor(baseTextBoxDrawingInfo, contributorRanges.BaseFromDestination, borderColor);
            UpdateBorderColor(dstTextBoxDrawingInfo, contributorRanges.Destination, borderColor);
        }

        public static void UpdateBorderColor(
            TextBoxDrawingInfo textBoxDrawingInfo,
            DeclarationRange declarationRange,
            ArgbColor borderColor)
        {
            if (declarationRange == null)
                return;

            // Regions on lines between the start and the end are not touched here.
            UpdateBorderColor(textBoxDrawingInfo.GetTextRegion(declarationRange.StartLine), borderColor);
            UpdateBorderColor(textBoxDrawingInfo.GetTextRegion(declarationRange.EndLine), borderColor);
        }

        static void UpdateBorderColor(ColorTextRegion colorTextRegion, ArgbColor borderColor)
        {
            if (colorTextRegion == null)
                return;

            colorTextRegion.BorderColor = borderColor;
        }
    }
}
