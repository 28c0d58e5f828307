using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge.Gui.Model.Sync
{
    public static class SyncCodeBlocksThreeWayMappingCalculator
    {
        public static ThreeWayVirtualLinesMapping CalculateMappingBasedOnDeclarationMapping(
            ThreeWayVirtualLinesMapping declarationMapping,
            int srcSyncLine, int baseSyncLine, int dstSyncLine,
            int srcLineCount, int baseLineCount, int dstLineCount)
        {
            List<int> srcMapping = new List<int>();
            List<int> baseMapping = new List<int>();
            List<int> dstMapping = new List<int>();

            // Each max line + 1 is the first line after the mapped declaration, where the trailing
            // entries continue.
            int srcMaxLine = AddDeclarationMapping(
                declarationMapping.Src, srcMapping, srcSyncLine);
            int baseMaxLine = AddDeclarationMapping(
                declarationMapping.Base, baseMapping, baseSyncLine);
            int dstMaxLine = AddDeclarationMapping(
                declarationMapping.Dst, dstMapping, dstSyncLine);

            return FillMapping(
                srcMapping, baseMapping, dstMapping,
                srcSyncLine, srcMaxLine + 1, srcLineCount,
                baseSyncLine, baseMaxLine + 1, baseLineCount,
                dstSyncLine, dstMaxLine + 1, dstLineCount);
        }

        public static ThreeWayVirtualLinesMapping CalculateMappingBasedOnSyncLine(
            int srcSyncLine, int baseSyncLine, int dstSyncLine,
            int srcLineCount, int baseLineCount, int dstLineCount)
        {
            List<int> srcMapping = new List<int>();
            List<int> baseMapping = new List<int>();
            List<int> dstMapping = new List<int>();

            return FillMapping(
                srcMapping, baseMapping, dstMapping,
                srcSyncLine, srcSyncLine, srcLineCount,
                baseSyncLine, baseSyncLine, baseLineCount,
                dstSyncLine, dstSyncLine, dstLineCount);
        }

        static ThreeWayVirtualLinesMapping FillMapping(
            List<int> srcMapping, List<int> baseMapping, List<int> dstMapping,
            int srcStartLine, int srcEndLine, int srcLength,
            int baseStartLine, int baseEndLine, int baseLength,
            int dstStartLine, int dstEndLine, int dstLength)
        {
            int srcRemaining = srcLength - srcEndLine;
            int baseRemaining = baseLength - baseEndLine;
            int dstRemaining = dstLength - dstEndLine;

            // The trailing count is the largest remainder plus one, so the longest side reaches
            // its last line; shorter sides repeat their length.
            int maxTrailingLines = Max(srcRemaining, baseRemaining, dstRemaining);

            FillTrailingMapping(
                srcMapping, srcEndLine, srcLength, maxTrailingLines + 1);
            FillTrailingMapping(
                baseMapping, baseEndLine, baseLength, maxTrailingLines + 1);
            FillTrailingMapping(
                dstMapping, dstEndLine, dstLength, maxTrailingLines + 1);

            // Every side gets maxStartLine - 1 leading entries, so each sync line lands at the
            // same index in all three lists.
            int maxStartLine = Max(srcStartLine, baseStartLine, dstStartLine);

            FillLeadingMapping(
                srcMapping, srcStartLine - 1, maxStartLine - 1);
            FillLeadingMapping(
                baseMapping, baseStartLine - 1, maxStartLine - 1);
            FillLeadingMapping(
                dstMapping, dstStartLine - 1, maxStartLine - 1);

            return new ThreeWayVirtualLinesMapping
            {
                Src = srcMapping,
                Base = baseMapping,
                Dst = dstMapping
            };
        }

        static void FillLeadingMapping(
            List<int> srcMapping, int start, int leadingCount)
        {
            for (int count = leadingCount; count >= 1; count--)
            {
                int nextLine = start;

                // Values are inserted at the front while start counts down, so the run reads
                // upward to the line just before the sync line; values below 0 clamp to 0.
                srcMapping.Insert(0, System.Math.Max(nextLine, 0));
                start--;
            }
        }

        static void FillTrailingMapping(
            List<int> srcMapping, int start, int length, int count)
        {
            for (int i = 0; i<count; i++)
            {
                int nextLine = start;

                // Values are capped at length, so a side that runs out repeats its last line
                // number.
                srcMapping.Add(System.Math.Min(length, start));
                start ++;
            }
        }

        static int AddDeclarationMapping(
            List<int> declarationMapping, List<int> mapping, int startLine)
        {
            int maxLine = 0;
            foreach (int declarationIndex in declarationMapping)
            {
                // Declaration index 1 lands on startLine and index 0 is kept as 0. Example:
                // startLine 10 with indices 1,2,0,3 gives 10,11,0,12 and a max of 12.
                int currentLine = declarationIndex + startLine - 1;

                if (currentLine > maxLine)
                    maxLine = currentLine;

                mapping.Add(declarationIndex == 0 ? 0 : currentLine);
            }
            return maxLine;
        }

        static int Max(int x, int y, int z)
        {
            return System.Math.Max(x, System.Math.Max(y, z));
        }
    }
}
