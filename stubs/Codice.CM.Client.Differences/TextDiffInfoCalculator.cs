// Stand-in for the product's text diff library (Codice.CM.Client.Differences): text differences.
using System.Collections.Generic;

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
                result.Add(new Difference
                {
                    LeftStart = block.DeleteStartA, LeftLength = block.DeleteCountA,
                    RightStart = block.InsertStartB, RightLength = block.InsertCountB
                });
            }
            return result;
        }

        public static List<DifferencesBlock> GenerateDifferencesBlock(DiffCollection differences)
        {
            return differences.ConvertAll(d => new DifferencesBlock
            {
                InitialBasePosition = d.LeftStart, EndBasePosition = d.LeftStart + d.LeftLength - 1,
                InitialComparePosition = d.RightStart, EndComparePosition = d.RightStart + d.RightLength - 1
            });
        }
    }
}
