// Stand-in for the product's text diff library (Codice.CM.Client.Differences.Merge): the automatic
// 3-way text merge. Changes of one side are taken; changes of both sides to the same lines are
// taken when they are equal and are a conflict otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Common;
using DiffPlex.Model;

namespace Codice.CM.Client.Differences.Merge
{
    public static class Automatic3WayMerge
    {
        public static bool Merge(
            string basePath, string srcPath, string dstPath, string resultPath,
            ComparisonMethodTypes comparisonMethod)
        {
            Encoding encoding = MergeEncodingCalculator.CalculateResultEncoding(
                EncodingManager.GetEncoding(basePath),
                EncodingManager.GetEncoding(srcPath),
                EncodingManager.GetEncoding(dstPath)) ?? EncodingManager.DefaultEncoding;

            string result;
            if (!TryMerge(File.ReadAllText(basePath), File.ReadAllText(srcPath),
                    File.ReadAllText(dstPath), comparisonMethod, out result))
                return false;

            File.WriteAllText(resultPath, result, encoding);
            return true;
        }

        public static bool TryMerge(
            string baseText, string srcText, string dstText,
            ComparisonMethodTypes comparisonMethod, out string result)
        {
            List<string> baseLines = DiffContent.SplitLines(baseText);
            List<string>[] sides = {
                DiffContent.SplitLines(srcText), DiffContent.SplitLines(dstText) };

            List<Hunk> hunks = new List<Hunk>();
            for (int side = 0; side < sides.Length; side++)
            {
                foreach (DiffBlock block in SequenceDiff.Calculate(
                    Keys(baseLines, comparisonMethod), Keys(sides[side], comparisonMethod)))
                    hunks.Add(new Hunk(side, block));
            }
            hunks.Sort((a, b) => a.Block.DeleteStartA != b.Block.DeleteStartA ?
                a.Block.DeleteStartA.CompareTo(b.Block.DeleteStartA) : a.Side.CompareTo(b.Side));

            StringBuilder merged = new StringBuilder();
            int basePos = 0;
            int i = 0;
            while (i < hunks.Count)
            {
                int lo = hunks[i].Block.DeleteStartA;
                int hi = lo + hunks[i].Block.DeleteCountA;
                int j = i + 1;
                while (j < hunks.Count && Overlaps(hunks[j].Block, lo, hi))
                {
                    hi = Math.Max(hi, hunks[j].Block.DeleteStartA + hunks[j].Block.DeleteCountA);
                    j++;
                }

                Append(merged, baseLines, basePos, lo);

                List<Hunk> group = hunks.GetRange(i, j - i);
                List<string> srcPart = Apply(baseLines, sides[0], group, 0, lo, hi);
                List<string> dstPart = Apply(baseLines, sides[1], group, 1, lo, hi);

                bool srcChanged = group.Exists(h => h.Side == 0);
                bool dstChanged = group.Exists(h => h.Side == 1);

                if (srcChanged && dstChanged && !SameKeys(srcPart, dstPart, comparisonMethod))
                {
                    result = null;
                    return false;
                }

                Append(merged, srcChanged ? srcPart : dstPart, 0, (srcChanged ? srcPart : dstPart).Count);
                basePos = hi;
                i = j;
            }

            Append(merged, baseLines, basePos, baseLines.Count);
            result = merged.ToString();
            return true;
        }

        static bool Overlaps(DiffBlock block, int lo, int hi)
        {
            if (block.DeleteStartA < hi)
                return true;

            return block.DeleteStartA == hi && (block.DeleteCountA == 0 || lo == hi);
        }

        static List<string> Apply(
            List<string> baseLines, List<string> sideLines, List<Hunk> group, int side, int lo, int hi)
        {
            List<string> result = new List<string>();
            int pos = lo;
            foreach (Hunk hunk in group)
            {
                if (hunk.Side != side)
                    continue;

                result.AddRange(baseLines.GetRange(pos, hunk.Block.DeleteStartA - pos));
                result.AddRange(sideLines.GetRange(hunk.Block.InsertStartB, hunk.Block.InsertCountB));
                pos = hunk.Block.DeleteStartA + hunk.Block.DeleteCountA;
            }
            result.AddRange(baseLines.GetRange(pos, hi - pos));
            return result;
        }

        static bool SameKeys(List<string> a, List<string> b, ComparisonMethodTypes method)
        {
            IList<object> keysA = Keys(a, method);
            IList<object> keysB = Keys(b, method);
            if (keysA.Count != keysB.Count)
                return false;

            for (int i = 0; i < keysA.Count; i++)
                if (!Equals(keysA[i], keysB[i]))
                    return false;
            return true;
        }

        static IList<object> Keys(List<string> lines, ComparisonMethodTypes method)
        {
            return lines.ConvertAll<object>(l => DiffComparableContent.GetKey(l, method));
        }

        static void Append(StringBuilder builder, List<string> lines, int from, int to)
        {
            for (int i = from; i < to; i++)
                builder.Append(lines[i]);
        }

        class Hunk
        {
            internal readonly int Side;
            internal readonly DiffBlock Block;

            internal Hunk(int side, DiffBlock block)
            {
                Side = side;
                Block = block;
            }
        }
    }
}
