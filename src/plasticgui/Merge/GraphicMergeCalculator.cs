using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;

namespace MergetoolGui.Merge
{
    public static class GraphicMergeCalculator
    {
        public static MergeDrawingInfo GenerateMergeInfo(
            ConflictCollection conflicts,
            TextFile srcFile,
            TextFile baseFile,
            TextFile dstFile,
            TextFile resultFile,
            ArgbColor srcColor,
            ArgbColor baseColor,
            ArgbColor dstColor,
            ArgbColor combinedColor)
        {
            return GenerateMergeInfo(
                conflicts, 1, 1, 1, srcFile, baseFile, dstFile, resultFile,
                srcColor, baseColor, dstColor, combinedColor);
        }

        // The three panes and the result aligned: the lines no one changed are in all of them; a
        // conflict only one contributor changed takes its lines into the result; one both changed
        // leaves the result empty until a contributor is chosen.
        // Real lines are numbered from 1 and virtual lines from 0.
        public static MergeDrawingInfo GenerateMergeInfo(
            ConflictCollection conflicts,
            int srcStartLine,
            int baseStartLine,
            int dstStartLine,
            TextFile srcFile,
            TextFile baseFile,
            TextFile dstFile,
            TextFile resultFile,
            ArgbColor srcColor,
            ArgbColor baseColor,
            ArgbColor dstColor,
            ArgbColor combinedColor)
        {
            List<ConflictManagerInfo> managerInfos = new List<ConflictManagerInfo>();
            List<int> unsolved = new List<int>();
            MergeVirtualLinesMapping mapping = new MergeVirtualLinesMapping();
            MergeRegions regions = new MergeRegions();
            SplitterRegions splitterRegions = new SplitterRegions();

            int src = srcStartLine - 1;
            int bas = baseStartLine - 1;
            int dst = dstStartLine - 1;
            int result = 0;

            foreach (FileConflict conflict in conflicts.Conflicts)
            {
                int baseFirst = baseStartLine - 1 + conflict.GetConflictPreviousPosition();
                int unchanged = baseFirst - bas;
                for (int i = 0; i < unchanged; i++)
                    resultFile.AddString(baseFile.GetString(bas + i));
                bas = MappingUtils.AddLinesToMapping(mapping.Base, bas, unchanged);
                src = MappingUtils.AddLinesToMapping(mapping.Src, src, unchanged);
                dst = MappingUtils.AddLinesToMapping(mapping.Dst, dst, unchanged);
                result = MappingUtils.AddLinesToMapping(mapping.Result, result, unchanged);

                int baseCount = GetBaseEnd(conflict) - conflict.GetConflictPreviousPosition();
                int srcCount = baseCount + GetAddedLines(conflict.SrcDifferencesBlocks);
                int dstCount = baseCount + GetAddedLines(conflict.DstDifferencesBlocks);
                int virtualCount = Math.Max(baseCount, Math.Max(srcCount, dstCount));
                int virtualFirst = mapping.Base.Count;

                bool bothChanged = HasBlocks(conflict.SrcDifferencesBlocks) && HasBlocks(conflict.DstDifferencesBlocks);
                bool isSolved = conflict.Type == FileConflictTypes.NoSrcNoDstConflictLines;
                bool takeSrc = isSolved && HasBlocks(conflict.SrcDifferencesBlocks);
                bool takeDst = isSolved && !takeSrc;

                ContributorManagerInfo srcInfo = CreateContributor(
                    ContributorTypes.Source, src, srcCount, virtualFirst, takeSrc, srcColor, regions.Src);
                ContributorManagerInfo baseInfo = CreateContributor(
                    ContributorTypes.Base, bas, baseCount, virtualFirst, false, baseColor, regions.Base);
                ContributorManagerInfo dstInfo = CreateContributor(
                    ContributorTypes.Destination, dst, dstCount, virtualFirst, takeDst, dstColor, regions.Dst);

                AddSplitterRegions(splitterRegions, srcInfo, baseInfo, dstInfo, bothChanged ? combinedColor : baseColor);

                int resultCount = 0;
                if (isSolved)
                {
                    TextFile taken = takeSrc ? srcFile : dstFile;
                    int first = takeSrc ? src : dst;
                    resultCount = takeSrc ? srcCount : dstCount;
                    for (int i = 0; i < resultCount; i++)
                        resultFile.AddString(taken.GetString(first + i));
                }

                ColorTextRegion resultRegion = new ColorTextRegion(
                    result + 1, result + 1 + resultCount,
                    takeSrc ? srcColor : takeDst ? dstColor : combinedColor);
                regions.Result.Add(resultRegion);

                ConflictManagerInfo managerInfo = new ConflictManagerInfo(
                    conflict, result + 1, result + resultCount,
                    virtualFirst, virtualFirst + virtualCount - 1,
                    resultRegion, srcInfo, baseInfo, dstInfo);
                if (!isSolved)
                    unsolved.Add(managerInfos.Count);
                managerInfos.Add(managerInfo);

                src = AddConflictLines(mapping.Src, src, srcCount, virtualCount);
                bas = AddConflictLines(mapping.Base, bas, baseCount, virtualCount);
                dst = AddConflictLines(mapping.Dst, dst, dstCount, virtualCount);
                result = AddConflictLines(mapping.Result, result, resultCount, virtualCount);
            }

            int rest = baseFile.NumElements - bas;
            for (int i = 0; i < rest; i++)
                resultFile.AddString(baseFile.GetString(bas + i));
            MappingUtils.AddLinesToMapping(mapping.Base, bas, rest);
            MappingUtils.AddLinesToMapping(mapping.Src, src, rest);
            MappingUtils.AddLinesToMapping(mapping.Dst, dst, rest);
            MappingUtils.AddLinesToMapping(mapping.Result, result, rest);

            return new MergeDrawingInfo(
                managerInfos, unsolved, mapping, regions,
                new MergeInsideLineRegions(), splitterRegions, new List<int>());
        }

        static ContributorManagerInfo CreateContributor(
            ContributorTypes type, int lastLine, int count, int virtualFirst,
            bool selected, ArgbColor color, List<ColorTextRegion> regions)
        {
            ColorTextRegion region = new ColorTextRegion(
                lastLine + 1, lastLine + 1 + count, ColorConfiguration.Value.GetDiffColor(color));
            regions.Add(region);

            return new ContributorManagerInfo(
                lastLine + 1, lastLine + count,
                virtualFirst, virtualFirst + count - 1,
                selected, type, region);
        }

        static void AddSplitterRegions(
            SplitterRegions splitterRegions,
            ContributorManagerInfo srcInfo,
            ContributorManagerInfo baseInfo,
            ContributorManagerInfo dstInfo,
            ArgbColor color)
        {
            splitterRegions.SrcBase.Left.Add(ToRegion(srcInfo, color));
            splitterRegions.SrcBase.Right.Add(ToRegion(baseInfo, color));
            splitterRegions.BaseDst.Left.Add(ToRegion(baseInfo, color));
            splitterRegions.BaseDst.Right.Add(ToRegion(dstInfo, color));
        }

        static ColorTextRegion ToRegion(ContributorManagerInfo info, ArgbColor color)
        {
            return new ColorTextRegion(info.RealInitialPosition, info.RealEndPosition + 1, color);
        }

        static int AddConflictLines(List<int> mapping, int lastLine, int count, int virtualCount)
        {
            int result = MappingUtils.AddLinesToMapping(mapping, lastLine, count);
            MappingUtils.AddVirtualLinesToMapping(mapping, virtualCount - count);
            return result;
        }

        // The number of base lines up to the end of the conflict.
        static int GetBaseEnd(FileConflict conflict)
        {
            int end = conflict.GetConflictPreviousPosition();
            foreach (DifferencesBlock block in AllBlocks(conflict))
                end = Math.Max(end, block.EndBasePosition);
            return end;
        }

        static int GetAddedLines(List<DifferencesBlock> blocks)
        {
            int result = 0;
            if (blocks == null)
                return result;

            foreach (DifferencesBlock block in blocks)
                result += (block.EndComparePosition - block.InitialComparePosition) -
                    (block.EndBasePosition - block.InitialBasePosition);
            return result;
        }

        static bool HasBlocks(List<DifferencesBlock> blocks)
        {
            return blocks != null && blocks.Count > 0;
        }

        static IEnumerable<DifferencesBlock> AllBlocks(FileConflict conflict)
        {
            if (conflict.SrcDifferencesBlocks != null)
                foreach (DifferencesBlock block in conflict.SrcDifferencesBlocks)
                    yield return block;
            if (conflict.DstDifferencesBlocks != null)
                foreach (DifferencesBlock block in conflict.DstDifferencesBlocks)
                    yield return block;
        }
    }
}
