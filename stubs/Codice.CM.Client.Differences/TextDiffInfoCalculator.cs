// Stand-in for the product's text diff library (Codice.CM.Client.Differences): text differences.
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using DiffPlex.Model;

namespace Codice.CM.Client.Differences
{
    public static class TextDiffInfoCalculator
    {
        public static DiffCollection CalculateDifferences(
            DiffComparableContent left, DiffComparableContent right, ComparisonMethodTypes method)
        {
            DiffCollection result = new DiffCollection();
            foreach (DiffBlock block in SequenceDiff.Calculate(
                FileDiff.Elements(left), FileDiff.Elements(right)))
            {
                result.Add(new ItemDiff
                {
                    LeftStart = block.DeleteStartA, LeftLength = block.DeleteCountA,
                    RightStart = block.InsertStartB, RightLength = block.InsertCountB,
                    DiffType = block.DeleteCountA == 0 ? DifferenceType.Added :
                        block.InsertCountB == 0 ? DifferenceType.Deleted : DifferenceType.Changed,
                    BasePosition = block.DeleteStartA + 1,
                    ComparePosition = block.InsertStartB + 1,
                    OldData = left.GetLines(block.DeleteStartA, block.DeleteCountA),
                    NewData = right.GetLines(block.InsertStartB, block.InsertCountB)
                });
            }
            return result;
        }

        public static List<DifferencesBlock> GenerateDifferencesBlock(DiffCollection differences)
        {
            return differences.ConvertAll(d => new DifferencesBlock
            {
                InitialBasePosition = d.LeftLength > 0 ? d.LeftStart + 1 : d.LeftStart,
                EndBasePosition = d.LeftStart + d.LeftLength - (d.LeftLength > 0 ? 0 : 1),
                InitialComparePosition = d.RightLength > 0 ? d.RightStart + 1 : d.RightStart,
                EndComparePosition = d.RightStart + d.RightLength - (d.RightLength > 0 ? 0 : 1),
                Differences = LineDifferences(d)
            });
        }

        // The drawing info of a text diff: both panes aligned with blank lines, and the changed
        // lines of each pane coloured.
        public static DiffDrawingInfo GenerateDrawingInfo(
            List<DifferencesBlock> differences, TextFile leftFile, TextFile rightFile,
            ArgbColor leftColor, ArgbColor rightColor)
        {
            DiffDrawingInfo result = new DiffDrawingInfo();
            int left = 0;
            int right = 0;
            foreach (DifferencesBlock block in differences)
            {
                int unchanged = block.GetBaseLinesBefore() - left;
                left = MappingUtils.AddLinesToMapping(result.OriginalMapping.Left, left, unchanged);
                right = MappingUtils.AddLinesToMapping(result.OriginalMapping.Right, right, unchanged);

                int leftCount = block.EndBasePosition - block.InitialBasePosition + 1;
                int rightCount = block.EndComparePosition - block.InitialComparePosition + 1;
                int shown = System.Math.Max(leftCount, rightCount);

                result.DiffRegions.Left.Add(new ColorTextRegion(left + 1, left + 1 + leftCount, leftColor));
                result.DiffRegions.Right.Add(new ColorTextRegion(right + 1, right + 1 + rightCount, rightColor));

                left = MappingUtils.AddLinesToMapping(result.OriginalMapping.Left, left, leftCount);
                MappingUtils.AddVirtualLinesToMapping(result.OriginalMapping.Left, shown - leftCount);
                right = MappingUtils.AddLinesToMapping(result.OriginalMapping.Right, right, rightCount);
                MappingUtils.AddVirtualLinesToMapping(result.OriginalMapping.Right, shown - rightCount);
            }
            int rest = leftFile.NumElements - left;
            MappingUtils.AddLinesToMapping(result.OriginalMapping.Left, left, rest);
            MappingUtils.AddLinesToMapping(result.OriginalMapping.Right, right, rest);
            return result;
        }

        // One ItemDiff a line: changed lines pair up, the rest are added or deleted.
        static List<ItemDiff> LineDifferences(Difference difference)
        {
            ItemDiff item = difference as ItemDiff;
            List<string> oldLines = item == null ? null : item.OldData as List<string>;
            List<string> newLines = item == null ? null : item.NewData as List<string>;

            List<ItemDiff> result = new List<ItemDiff>();
            int count = System.Math.Max(difference.LeftLength, difference.RightLength);
            for (int i = 0; i < count; i++)
            {
                bool hasLeft = i < difference.LeftLength;
                bool hasRight = i < difference.RightLength;
                result.Add(new ItemDiff
                {
                    DiffType = hasLeft && hasRight ? DifferenceType.Changed :
                        hasLeft ? DifferenceType.Deleted : DifferenceType.Added,
                    BasePosition = difference.LeftStart + System.Math.Min(i + 1, difference.LeftLength),
                    ComparePosition = difference.RightStart + System.Math.Min(i + 1, difference.RightLength),
                    OldData = hasLeft && oldLines != null ? oldLines[i] : null,
                    NewData = hasRight && newLines != null ? newLines[i] : null
                });
            }
            return result;
        }
    }
}
