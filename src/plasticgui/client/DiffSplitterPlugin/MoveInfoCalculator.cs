/*
 * Finds blocks of lines that moved between the left and right files and turns them into drawing
 * data. GenerateMoveRegions first checks whether detection is allowed and within size limits, then
 * asks FileDiff.GetMoveInfo for the moves. GenerateMoveDrawingInfo then adds a colored region on
 * each side for every move, drops any plain difference region with the same bounds, adds an icon
 * carrying both text fragments, and computes the differences inside the moved text. All results go
 * into the single MoveDrawingInfo passed through these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.LogWrapper;

namespace XDiffGui
{
    public class MoveInfoCalculator
    {
        const int INITIAL_LINE = 0;
        /// <summary>
        /// Move detection is skipped when there are more than 500 differences or more than 50
        /// difference blocks.
        /// </summary>
        const int MAX_DIFFS_FOR_MOVE_DETECTION = 500;
        const int MAX_BLOCKS_FOR_MOVE_DETECTION = 50;

        public static MoveDrawingInfo GenerateMoveRegions(
            DiffCollection textDifferences,
            List<DifferencesBlock> differencesBlocks,
            DiffComparableContent leftFile,
            DiffComparableContent rightFile,
            MovedDetectionOptionsInfo movedDetectionOptions,
            ComparisonMethodTypes comparisonMethod,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            MoveDrawingInfo moveDrawingInfo = new MoveDrawingInfo();

            GenerateMoveRegions(
                moveDrawingInfo,
                textDifferences,
                differencesBlocks,
                leftFile,
                rightFile,
                movedDetectionOptions,
                comparisonMethod,
                INITIAL_LINE,
                INITIAL_LINE,
                leftTextBoxColor,
                rightTextBoxColor);

            return moveDrawingInfo;
        }

        /// <summary>
        /// Returns false when detection is off, either input is null, or either count is above its
        /// limit.
        /// </summary>
        static bool CheckCalculateMoves(
            MovedDetectionOptionsInfo moveDetectionInfo,
            DiffCollection differences,
            List<DifferencesBlock> differencesBlocks)
        {
            if (!moveDetectionInfo.AllowMoveDetection)
                return false;

            if (differences == null || differencesBlocks == null)
                return false;

            if (differences.Count > MAX_DIFFS_FOR_MOVE_DETECTION ||
                differencesBlocks.Count > MAX_BLOCKS_FOR_MOVE_DETECTION)
                return false;

            return true;
        }

        static IList CalculateMoves(
            List<DifferencesBlock> differenceBlocks,
            MovedDetectionOptionsInfo moveInfo,
            ComparisonMethodTypes comparisonMethod)
        {
            if (differenceBlocks == null)
                return null;

            if (!moveInfo.AllowMoveDetection)
                return null;

            // Time spent in FileDiff.GetMoveInfo is measured with Environment.TickCount and logged
            // in milliseconds.
            int initialTime = Environment.TickCount;

            IList result = FileDiff.GetMoveInfo(
                differenceBlocks,
                comparisonMethod,
                moveInfo.ErrorRateAllowed,
                moveInfo.MinimunLinesNumber);

            mLog.InfoFormat("FileDiff.GetMoveInfo: {0} ms ",
                Environment.TickCount - initialTime);

            return result;
        }

        /// <summary>
        /// Start line offsets let a caller place moves found in one part of a file at their
        /// position in the whole file; the public overload passes 0 for both.
        /// </summary>
        internal static void GenerateMoveRegions(
            MoveDrawingInfo moveDrawingInfo,
            DiffCollection textDifferences,
            List<DifferencesBlock> differencesBlocks,
            DiffComparableContent leftFile,
            DiffComparableContent rightFile,
            MovedDetectionOptionsInfo movedDetectionOptions,
            ComparisonMethodTypes comparisonMethod,
            int leftStartLine,
            int rightStartLine,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            if (!CheckCalculateMoves(movedDetectionOptions, textDifferences, differencesBlocks))
                return;

            IList moves = CalculateMoves(differencesBlocks, movedDetectionOptions, comparisonMethod);

            GenerateMoveDrawingInfo(
                moveDrawingInfo,
                leftFile,
                rightFile,
                moves,
                comparisonMethod,
                leftStartLine,
                rightStartLine,
                leftTextBoxColor,
                rightTextBoxColor);
        }

        static void GenerateMoveDrawingInfo(
            MoveDrawingInfo moveDrawingInfo,
            DiffComparableContent leftFile,
            DiffComparableContent rightFile,
            IList moves,
            ComparisonMethodTypes comparisonMethod,
            int leftStartLine,
            int rightStartLine,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            // A null or empty move list leaves moveDrawingInfo unchanged.
            if (moves == null || moves.Count == 0)
                return;

            // Move colors come from the color configuration, based on each text box's color.
            ArgbColor leftColor = ColorConfiguration.Value.GetMoveColor(leftTextBoxColor);
            ArgbColor rightColor = ColorConfiguration.Value.GetMoveColor(rightTextBoxColor);

            foreach (MoveBlock move in moves)
            {
                // The start of each move range has 1 subtracted and the end does not; for example,
                // StartLine 3 and EndLine 5 with a start line of 0 give region 2 to 5, and the
                // text is read with GetTextRange(2, 4).
                int leftInitialLine = leftStartLine + move.BaseRange.StartLine - 1;
                int leftEndLine = leftStartLine + move.BaseRange.EndLine;
                int rightInitialLine = rightStartLine + move.CompareRange.StartLine - 1;
                int rightEndLine = rightStartLine + move.CompareRange.EndLine;

                mLog.DebugFormat("{0},{1} - {2},{3}",
                    leftInitialLine, leftEndLine, rightInitialLine, rightEndLine);

                // Each side's move region is added to Regions, and a difference region with the
                // same bounds is removed from DiffRegions, so those lines are drawn as a move and
                // not as a plain difference.
                AddMoveRegion(moveDrawingInfo.Regions.Left, moveDrawingInfo.DiffRegions.Left,
                    leftInitialLine, leftEndLine, leftColor);

                AddMoveRegion(moveDrawingInfo.Regions.Right, moveDrawingInfo.DiffRegions.Right,
                    rightInitialLine, rightEndLine, rightColor);

                string leftFragment = leftFile.GetTextRange(leftInitialLine, leftEndLine - 1);
                string rightFragment = rightFile.GetTextRange(rightInitialLine, rightEndLine - 1);

                moveDrawingInfo.XDiffIcons.Add(new XDiffIcon(
                    new XDiffContent(leftFragment, rightFragment),
                    leftInitialLine,
                    rightInitialLine));

                // Works out the differences inside the two moved fragments and writes them into
                // DiffRegions and InsideLineRegions of the same MoveDrawingInfo.
                TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                    moveDrawingInfo.DiffRegions,
                    moveDrawingInfo.InsideLineRegions,
                    moveDrawingInfo,
                    leftFile,
                    rightFile,
                    comparisonMethod,
                    leftFragment,
                    leftInitialLine,
                    rightFragment,
                    rightInitialLine,
                    leftTextBoxColor,
                    rightTextBoxColor);
            }
        }

        private static void AddMoveRegion(
            List<ColorTextRegion> moveRegions,
            List<ColorTextRegion> diffRegions,
            int startLine,
            int endLine,
            ArgbColor color)
        {
            var colorTextRegion = new ColorTextRegion(startLine, endLine, color);

            moveRegions.Add(colorTextRegion);

            RemoveRegion(diffRegions, colorTextRegion);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip the following entry, and removes every region
        /// whose InitialLine and EndLine both match.
        /// </summary>
        private static void RemoveRegion(List<ColorTextRegion> regions, ColorTextRegion regionToRemove)
        {
            for (int i = regions.Count - 1; i >= 0; i--)
            {
                if (regions[i].InitialLine != regionToRemove.InitialLine)
                    continue;

                if (regions[i].EndLine != regionToRemove.EndLine)
                    continue;

                regions.RemoveAt(i);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("Mergetool");
    }
}
