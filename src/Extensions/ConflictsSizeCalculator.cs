/*
 * Measures merge conflicts in lines, counting only manual conflicts. Each conflict counts as the
 * larger of its source and destination difference totals, and each total is a sum of per-block
 * line spans. The result is either one summed total or a comma-separated list in input order.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;

using Codice.CM.Client.Differences;

namespace MergetoolGui
{
    public static class ConflictsSizeCalculator
    {
        public static int GetConflictsTotalSize(ArrayList conflicts)
        {
            int total = 0;
            foreach (int value in GetConflictsSize(conflicts))
            {
                total += value;

            }
            return total;
        }

        public static string GetConflictsSizeStr(ArrayList conflicts)
        {
            string separator = ",";
            StringBuilder sb = new StringBuilder();
            foreach (int value in GetConflictsSize(conflicts))
            {
                sb.Append(value.ToString() + separator);
            }

            // With no manual conflicts the builder is empty, so the result is "0" rather than an
            // empty string. Otherwise the trailing comma is trimmed, so sizes 5 and 3 give "5,3".
            if (sb.Length == 0)
                return "0";

            if (sb.Length > 0)
                sb.Remove(sb.Length - separator.Length, separator.Length);

            return sb.ToString();
        }

        public static int GetDifferencesSize(List<DifferencesBlock> differencesBlock)
        {
            if (differencesBlock == null)
                return 0;

            int total = 0;
            foreach (DifferencesBlock diff in differencesBlock)
            {
                int sizeLeft = GetLines(diff.EndBasePosition, diff.InitialBasePosition);
                int sizeRight = GetLines(diff.EndComparePosition, diff.InitialComparePosition);
                int max = System.Math.Max(sizeLeft, sizeRight);

                total += max;
            }

            return total;
        }

        static List<int> GetConflictsSize(ArrayList conflicts)
        {
            List<int> lSizes = new List<int>();
            foreach (FileConflict conflict in conflicts)
            {
                if (conflict.Type != FileConflictTypes.Manual)
                    continue;

                int srcSize = GetDifferencesSize(conflict.SrcDifferencesBlocks);
                int dstSize = GetDifferencesSize(conflict.DstDifferencesBlocks);

                lSizes.Add(System.Math.Max(srcSize, dstSize));
            }
            return lSizes;
        }

        static int GetLines(int endLine, int startLine)
        {
            return endLine - startLine + 1;
        }
    }
}
