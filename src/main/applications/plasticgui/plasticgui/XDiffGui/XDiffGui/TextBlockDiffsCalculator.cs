/*
 * Computes line differences between two text fragments placed inside larger documents and turns
 * them into colored regions. Each overload diffs leftContent against rightContent with the chosen
 * comparison method and groups the result into DifferencesBlocks. The first overload fills diff,
 * inside-line and move regions; the second fills only diff and inside-line regions; the third
 * returns the blocks with positions shifted by the start lines. leftStartLine and rightStartLine
 * place the fragment lines in the host document. Regions are appended to collections the caller
 * owns and are never cleared here.
 */
using System.Collections.Generic;
using System.Text;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui
{
    public static class TextBlockDiffsCalculator
    {
        /// <summary>
        /// When the diff yields nothing or no blocks, the method returns without touching any
        /// output collection.
        /// </summary>
        public static void GenerateTextBlockDiffs(DiffRegions diffRegions,
            DiffInsideLineRegions insideLineRegions,
            MoveDrawingInfo moveDrawingInfo,
            DiffComparableContent leftFile,
            DiffComparableContent rightFile,
            ComparisonMethodTypes comparisonMethod,
            string leftContent,
            int leftStartLine,
            string rightContent,
            int rightStartLine,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            DiffCollection textDifferences = TextDiffInfoCalculator.CalculateDifferences(
                new DiffComparableContent(DiffContent.Build(leftContent), comparisonMethod),
                new DiffComparableContent(DiffContent.Build(rightContent), comparisonMethod),
                comparisonMethod);
            if (textDifferences == null)
                return;

            List<DifferencesBlock> differencesBlocks =
                TextDiffInfoCalculator.GenerateDifferencesBlock(textDifferences);
            if (differencesBlocks == null || differencesBlocks.Count == 0)
                return;

            GenerateDiffRegions(diffRegions,
                insideLineRegions,
                leftFile, rightFile,
                differencesBlocks,
                leftStartLine,
                rightStartLine,
                leftTextBoxColor,
                rightTextBoxColor);

            // Move regions are computed after the diff regions, from the same differences, blocks
            // and start lines. The moved-detection options are loaded again on each call.
            MoveInfoCalculator.GenerateMoveRegions(
                moveDrawingInfo,
                textDifferences, 
                differencesBlocks,
                leftFile,
                rightFile,
                MovedDetectionOptionsInfo.LoadConfig(),
                comparisonMethod,
                leftStartLine,
                rightStartLine,
                leftTextBoxColor,
                rightTextBoxColor);
        }

        /// <summary>
        /// Same steps as the first overload, but with no move detection. TextFile arguments are
        /// passed on as IDiffComparable.
        /// </summary>
        public static void GenerateTextBlockDiffs(DiffRegions diffRegions,
            DiffInsideLineRegions insideLineRegions,
            TextFile leftFile,
            TextFile rightFile,
            ComparisonMethodTypes comparisonMethod,
            string leftContent,
            int leftStartLine,
            string rightContent,
            int rightStartLine,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            DiffCollection textDifferences = TextDiffInfoCalculator.CalculateDifferences(
                new DiffComparableContent(DiffContent.Build(leftContent), comparisonMethod),
                new DiffComparableContent(DiffContent.Build(rightContent), comparisonMethod),
                comparisonMethod);
            if (textDifferences == null)
                return;

            List<DifferencesBlock> differencesBlocks =
                TextDiffInfoCalculator.GenerateDifferencesBlock(textDifferences);
            if (differencesBlocks == null || differencesBlocks.Count == 0)
                return;

            GenerateDiffRegions(diffRegions,
                insideLineRegions,
                leftFile, rightFile,
                differencesBlocks,
                leftStartLine,
                rightStartLine,
                leftTextBoxColor,
                rightTextBoxColor);
        }

        /// <summary>
        /// Returns an empty list instead of null when the diff yields nothing.
        /// </summary>
        public static List<DifferencesBlock> GenerateTextBlockDiffs(
            Encoding leftEncoding,
            Encoding rightEncoding,
            ComparisonMethodTypes comparisonMethod,
            string leftContent,
            int leftStartLine,
            string rightContent,
            int rightStartLine)
        {
            DiffCollection textDifferences = TextDiffInfoCalculator.CalculateDifferences(
                new DiffComparableContent(DiffContent.Build(leftContent), comparisonMethod),
                new DiffComparableContent(DiffContent.Build(rightContent), comparisonMethod),
                comparisonMethod);
            if (textDifferences == null)
                return new List<DifferencesBlock>();

            // Positions are shifted in place before grouping, so the blocks are built from values
            // that are absolute in the host document.
            FixItemDiffsPositions(textDifferences, leftStartLine, rightStartLine);

            return TextDiffInfoCalculator.GenerateDifferencesBlock(textDifferences);
        }

        /// <summary>
        /// Recursively adds the start lines to each item and to its inner differences. Deleted
        /// items keep their ComparePosition. For example, BasePosition 3 with leftStartLine 100
        /// becomes 103.
        /// </summary>
        static void FixItemDiffsPositions(DiffCollection textDifferences, int leftStartLine, int rightStartLine)
        {
            if (textDifferences == null)
                return;

            foreach (ItemDiff textDiff in textDifferences)
            {
                textDiff.BasePosition += leftStartLine;
                if (textDiff.DiffType != DifferenceType.Deleted)
                    textDiff.ComparePosition += rightStartLine;
                FixItemDiffsPositions(textDiff.DifferencesInsideDiff,
                    leftStartLine, rightStartLine);
            }
        }

        static void GenerateDiffRegions(DiffRegions diffRegions,
            DiffInsideLineRegions insideLineRegions,
            IDiffComparable leftFile,
            IDiffComparable rightFile,
            List<DifferencesBlock> differencesBlocks,
            int leftStartLine,
            int rightStartLine,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            // Each inside-line color is derived from its side's diff color, which in turn is
            // derived from the text box color.
            ArgbColor leftDiffColor = ColorConfiguration.Value.GetDiffColor(leftTextBoxColor);
            ArgbColor leftInsideColor = ColorConfiguration.Value.GetInsideDiffColor(leftDiffColor);
            ArgbColor rightDiffColor = ColorConfiguration.Value.GetDiffColor(rightTextBoxColor);
            ArgbColor rightInsideColor = ColorConfiguration.Value.GetInsideDiffColor(rightDiffColor);

            // lastLeftLine and lastRightLine hold where the previous block's regions ended on each
            // side. Unchanged lines occur equally on both sides, so the gap before a block is
            // measured on the left and applied to both.
            int lastLeftLine = leftStartLine;
            int lastRightLine = rightStartLine;
            int currentBaseLine = 0;
            int currentModifiedLine = 0;
            foreach (DifferencesBlock block in differencesBlocks)
            {
                // For example, with start 0, a previous end of 6 and InitialBasePosition 10,
                // diffLines is 10 - 1 - 6 = 3 and both sides advance to 9. A block that begins
                // with Added counts one more line.
                int diffLines = leftStartLine + block.InitialBasePosition - 1 - lastLeftLine;
                if (block.Differences[0].DiffType == DifferenceType.Added)
                    diffLines ++;
                lastLeftLine += diffLines;
                lastRightLine += diffLines;

                currentBaseLine = lastLeftLine;
                currentModifiedLine = lastRightLine;

                // Counting example: a block of Changed, Changed, Added starting at 4 ends the left
                // side at 6 and the right side at 7.
                foreach (ItemDiff lineDiff in block.Differences)
                {
                    if (lineDiff.DiffType == DifferenceType.Deleted ||
                        lineDiff.DiffType == DifferenceType.Changed)
                        currentBaseLine ++;
                    if (lineDiff.DiffType == DifferenceType.Added ||
                        lineDiff.DiffType == DifferenceType.Changed)
                        currentModifiedLine ++;

                    GenerateRegionsInsideLine(lineDiff,
                        insideLineRegions,
                        leftFile, rightFile,
                        leftStartLine, rightStartLine,
                        leftInsideColor, rightInsideColor);
                }

                // For a block with only Added items, the left region's start and end are equal.
                diffRegions.Left.Add(new ColorTextRegion(lastLeftLine, currentBaseLine, leftDiffColor));
                diffRegions.Right.Add(new ColorTextRegion(lastRightLine, currentModifiedLine, rightDiffColor));

                // The next block's gap is measured from these ends.
                lastLeftLine = currentBaseLine;
                lastRightLine = currentModifiedLine;
            }
        }

        /// <summary>
        /// Converts 1-based item positions to host lines as start + position - 1; for example,
        /// rightStartLine 100 with ComparePosition 3 gives 102. Added marks only the right side,
        /// Deleted only the left, and Changed marks both using the inner differences. Any other
        /// type adds nothing.
        /// </summary>
        static void GenerateRegionsInsideLine(ItemDiff lineDiff,
            DiffInsideLineRegions insideLineRegions,
            IDiffComparable leftFile,
            IDiffComparable rightFile,
            int leftStartLine,
            int rightStartLine,
            ArgbColor leftInsideColor,
            ArgbColor rightInsideColor)
        {
            switch (lineDiff.DiffType)
            {
                case DifferenceType.Added:
                    RegionsInsideLineCalculator.CalculateRegionsInsideLine(
                        insideLineRegions.Right,
                        rightFile, rightInsideColor,
                        rightStartLine + lineDiff.ComparePosition - 1,
                        lineDiff.NewData);
                    break;

                case DifferenceType.Deleted:
                    RegionsInsideLineCalculator.CalculateRegionsInsideLine(
                        insideLineRegions.Left,
                        leftFile, leftInsideColor,
                        leftStartLine + lineDiff.BasePosition - 1,
                        lineDiff.OldData);
                    break;

                case DifferenceType.Changed:
                    RegionsInsideLineCalculator.CalculateRegionsInsideLine(
                        insideLineRegions,
                        leftFile, rightFile,
                        leftInsideColor, rightInsideColor,
                        lineDiff.DifferencesInsideDiff,
                        leftStartLine + lineDiff.BasePosition - 1,
                        rightStartLine + lineDiff.ComparePosition - 1);
                    break;
            }
        }
    }
}
