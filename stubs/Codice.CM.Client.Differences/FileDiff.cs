// Stand-in for the product's text diff library (Codice.CM.Client.Differences): change measures.
using System.Collections.Generic;

using DiffPlex.Model;

namespace Codice.CM.Client.Differences
{
    public static class FileDiff
    {
        // Share of the elements of both sequences that are deleted or inserted (0 equal, 1 all
        // changed); -1 when it is above maxAllowedChangesPerUnit.
        public static double GetChangesPerUnit(
            IDiffComparable comp1, IDiffComparable comp2, double maxAllowedChangesPerUnit)
        {
            int total = comp1.NumElements + comp2.NumElements;
            if (total == 0)
                return 0;

            int changed = 0;
            foreach (DiffBlock block in SequenceDiff.Calculate(Elements(comp1), Elements(comp2)))
                changed += block.DeleteCountA + block.InsertCountB;

            double result = (double)changed / total;
            return result > maxAllowedChangesPerUnit ? -1 : result;
        }

        public static DiffCollection CalculateTextDifferences(TextFile left, TextFile right)
        {
            return CalculateTextDifferences(left, right, left.ComparisonMethod);
        }

        public static DiffCollection CalculateTextDifferences(
            TextFile left, TextFile right, ComparisonMethodTypes method)
        {
            return TextDiffInfoCalculator.CalculateDifferences(
                left.ToComparable(method), right.ToComparable(method), method);
        }

        public static List<DifferencesBlock> GenerateDifferencesBlock(DiffCollection differences)
        {
            return TextDiffInfoCalculator.GenerateDifferencesBlock(differences);
        }

        // The lines deleted in one block and added in another one (at least minLines of them, and no
        // more than errorRate of the lines of both deleted or added between them), as MoveBlocks.
        public static System.Collections.IList GetMoveInfo(
            List<DifferencesBlock> blocks, ComparisonMethodTypes method, double errorRate, int minLines)
        {
            List<MoveBlock> result = new List<MoveBlock>();
            foreach (DifferencesBlock from in blocks)
            {
                List<ItemDiff> deleted = from.Differences.FindAll(d => d.DiffType == DifferenceType.Deleted);
                if (deleted.Count < minLines)
                    continue;

                foreach (DifferencesBlock to in blocks)
                {
                    if (to == from)
                        continue;

                    List<ItemDiff> added = to.Differences.FindAll(d => d.DiffType == DifferenceType.Added);
                    if (added.Count < minLines || !AreSimilar(deleted, added, method, errorRate))
                        continue;

                    result.Add(new MoveBlock(
                        new DifferenceRange(deleted[0].BasePosition, deleted[deleted.Count - 1].BasePosition),
                        new DifferenceRange(added[0].ComparePosition, added[added.Count - 1].ComparePosition)));
                    break;
                }
            }
            return result;
        }

        static bool AreSimilar(
            List<ItemDiff> deleted, List<ItemDiff> added, ComparisonMethodTypes method, double errorRate)
        {
            int different = 0;
            foreach (DiffBlock block in SequenceDiff.Calculate(
                    deleted.ConvertAll(d => (object)DiffComparableContent.GetKey((string)d.OldData ?? string.Empty, method).Trim()),
                    added.ConvertAll(d => (object)DiffComparableContent.GetKey((string)d.NewData ?? string.Empty, method).Trim())))
                different += block.DeleteCountA + block.InsertCountB;
            return different <= (deleted.Count + added.Count) * errorRate;
        }

        internal static IList<object> Elements(IDiffComparable comparable)
        {
            List<object> result = new List<object>(comparable.NumElements);
            for (int i = 0; i < comparable.NumElements; i++)
                result.Add(comparable.GetElement(i));
            return result;
        }
    }
}
