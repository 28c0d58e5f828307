/*
 * Builds what a three-pane merge view needs to draw a merge: the result text, line mappings that
 * keep source, base, destination and result aligned, colored regions per pane, splitter regions,
 * inside-line highlights, and one entry per conflict with the indexes of the unsolved ones.
 * GenerateMergeInfo walks the conflicts in order with one running count of real lines per file.
 * Before each conflict it copies the untouched base lines; it then lays out the conflict, padding
 * each side with virtual lines up to the tallest. The helpers only add regions or count lines for
 * that walk.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.SemanticMerge.Gui.Model;

namespace MergetoolGui.Merge
{
    public static class GraphicMergeCalculator
    {
        /// <summary>
        /// For conflicts computed on whole files, so every start line is 0.
        /// </summary>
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
                conflicts, 0, 0, 0, srcFile, baseFile, dstFile, resultFile,
                srcColor, baseColor, dstColor, combinedColor);
        }

        // The three panes and the result aligned: the lines no one changed are in all of them; a
        // conflict only one contributor changed takes its lines into the result; one both changed
        // leaves the result empty until a contributor is chosen.
        // The start lines are the lines before the text the conflicts were calculated on; real lines
        // are numbered from 1, virtual lines and regions from 0.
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
            MergeInsideLineRegions insideLineRegions = new MergeInsideLineRegions();
            SplitterRegions splitterRegions = new SplitterRegions();

            // Each counter holds how many real lines of its file are laid out so far, which is
            // also the 0-based index of the next line; the result starts empty.
            int src = srcStartLine;
            int bas = baseStartLine;
            int dst = dstStartLine;
            int result = 0;

            foreach (FileConflict conflict in conflicts.Conflicts)
            {
                int baseFirst = baseStartLine + conflict.GetConflictPreviousPosition();
                int unchanged = baseFirst - bas;
                for (int i = 0; i < unchanged; i++)
                    resultFile.AddString(baseFile.GetString(bas + i));
                bas = MappingUtils.AddLinesToMapping(mapping.Base, bas, unchanged);
                src = MappingUtils.AddLinesToMapping(mapping.Src, src, unchanged);
                dst = MappingUtils.AddLinesToMapping(mapping.Dst, dst, unchanged);
                result = MappingUtils.AddLinesToMapping(mapping.Result, result, unchanged);

                // The base covers its lines up to the furthest block end, and each contributor
                // adds its blocks' net gain. For example, base 14 to 17 gives 3; a source block
                // turning 3 base lines into 5 gives 5; no destination blocks gives 3; so the
                // conflict is 5 virtual lines tall.
                int baseCount = GetBaseEnd(conflict) - conflict.GetConflictPreviousPosition();
                int srcCount = baseCount + GetAddedLines(conflict.SrcDifferencesBlocks);
                int dstCount = baseCount + GetAddedLines(conflict.DstDifferencesBlocks);
                int virtualCount = Math.Max(baseCount, Math.Max(srcCount, dstCount));
                // Every mapping is given the same counts, so the base mapping's length marks where
                // this conflict's virtual lines begin.
                int virtualFirst = mapping.Base.Count;

                bool bothChanged = HasBlocks(conflict.SrcDifferencesBlocks) && HasBlocks(conflict.DstDifferencesBlocks);
                // Only NoSrcNoDstConflictLines counts as solved. Such a conflict takes the source
                // when it has blocks and otherwise the destination, even when neither side has
                // blocks, and then dstCount equals baseCount.
                bool isSolved = conflict.Type == FileConflictTypes.NoSrcNoDstConflictLines;
                bool takeSrc = isSolved && HasBlocks(conflict.SrcDifferencesBlocks);
                bool takeDst = isSolved && !takeSrc;

                // An unsolved conflict puts no lines into the result yet, only virtual padding.
                int resultCount = takeSrc ? srcCount : takeDst ? dstCount : 0;

                ContributorManagerInfo srcInfo = CreateContributor(ContributorTypes.Source, src, srcCount,
                    virtualFirst, takeSrc, result, srcColor, regions.Src, regions.Result);
                ContributorManagerInfo baseInfo = CreateContributor(ContributorTypes.Base, bas, baseCount,
                    virtualFirst, false, result, baseColor, regions.Base, regions.Result);
                ContributorManagerInfo dstInfo = CreateContributor(ContributorTypes.Destination, dst, dstCount,
                    virtualFirst, takeDst, result, dstColor, regions.Dst, regions.Result);

                // Splitters show the combined color only where both sides changed.
                AddSplitterRegions(splitterRegions, srcInfo, baseInfo, dstInfo, bothChanged ? combinedColor : baseColor);
                if (bothChanged)
                    AddInsideLineRegions(insideLineRegions, conflict, srcFile, baseFile, dstFile,
                        srcStartLine, baseStartLine, dstStartLine, srcColor, baseColor, dstColor);

                // When nothing is taken, resultCount is 0, so dstFile is chosen but never read.
                TextFile taken = takeSrc ? srcFile : dstFile;
                int takenFirst = takeSrc ? src : dst;
                for (int i = 0; i < resultCount; i++)
                    resultFile.AddString(taken.GetString(takenFirst + i));

                // Result real lines are 1-based and inclusive. For example, result 20 with 5 taken
                // lines gives 21 to 25 and a color region of 20 to 25; with none taken, the range
                // ends before it starts.
                ConflictManagerInfo managerInfo = new ConflictManagerInfo(
                    conflict, result + 1, result + resultCount,
                    virtualFirst, virtualFirst + virtualCount - 1,
                    new ColorTextRegion(result, result + resultCount, combinedColor),
                    srcInfo, baseInfo, dstInfo);
                // The count before adding is this conflict's index in managerInfos.
                if (!isSolved)
                    unsolved.Add(managerInfos.Count);
                managerInfos.Add(managerInfo);

                // Each side gets its real lines, then virtual lines up to the conflict height; in
                // the example above the base gets 3 real and 2 virtual lines, and an unsolved
                // result gets 5 virtual ones.
                src = AddConflictLines(mapping.Src, src, srcCount, virtualCount);
                bas = AddConflictLines(mapping.Base, bas, baseCount, virtualCount);
                dst = AddConflictLines(mapping.Dst, dst, dstCount, virtualCount);
                result = AddConflictLines(mapping.Result, result, resultCount, virtualCount);
            }

            // After the last conflict the remaining base lines are copied and mapped in all four
            // files; the counters are not used again.
            int rest = baseFile.NumElements - bas;
            for (int i = 0; i < rest; i++)
                resultFile.AddString(baseFile.GetString(bas + i));
            MappingUtils.AddLinesToMapping(mapping.Base, bas, rest);
            MappingUtils.AddLinesToMapping(mapping.Src, src, rest);
            MappingUtils.AddLinesToMapping(mapping.Dst, dst, rest);
            MappingUtils.AddLinesToMapping(mapping.Result, result, rest);

            return new MergeDrawingInfo(
                managerInfos, unsolved, mapping, regions,
                insideLineRegions, splitterRegions, new List<int>());
        }

        // A contributor's lines in its pane, and the region its lines take in the result (seen
        // when the contributor is chosen).
        static ContributorManagerInfo CreateContributor(
            ContributorTypes type, int linesBefore, int count, int virtualFirst, bool selected,
            int resultLinesBefore, ArgbColor color, List<ColorTextRegion> paneRegions, List<ColorTextRegion> resultRegions)
        {
            ColorTextRegion paneRegion = new ColorTextRegion(
                linesBefore, linesBefore + count, ColorConfiguration.Value.GetDiffColor(color));
            paneRegions.Add(paneRegion);

            // A contributor that is not chosen still gets a region at its place in the result, but
            // an empty and hidden one.
            ColorTextRegion resultRegion = new ColorTextRegion(
                resultLinesBefore, resultLinesBefore + (selected ? count : 0), ColorConfiguration.Value.GetDiffColor(color));
            resultRegion.Visible = selected;
            resultRegions.Add(resultRegion);

            // Real lines are 1-based and inclusive; the virtual range starts at the conflict's
            // first line because AddConflictLines puts a side's real lines before its padding.
            return new ContributorManagerInfo(
                linesBefore + 1, linesBefore + count,
                virtualFirst, virtualFirst + count - 1,
                selected, type, resultRegion, paneRegion);
        }

        // The changed parts of the lines both contributors changed, against the base.
        static void AddInsideLineRegions(
            MergeInsideLineRegions insideLineRegions, FileConflict conflict,
            TextFile srcFile, TextFile baseFile, TextFile dstFile,
            int srcStartLine, int baseStartLine, int dstStartLine,
            ArgbColor srcColor, ArgbColor baseColor, ArgbColor dstColor)
        {
            // Each contributor is diffed against the base separately, and the base pane collects
            // the base side of both.
            DiffInsideLineRegions srcBase = new DiffInsideLineRegions();
            DiffInsideLineRegions dstBase = new DiffInsideLineRegions();
            AddChangedLines(srcBase, conflict.SrcDifferencesBlocks, baseFile, srcFile,
                baseStartLine, srcStartLine, baseColor, srcColor);
            AddChangedLines(dstBase, conflict.DstDifferencesBlocks, baseFile, dstFile,
                baseStartLine, dstStartLine, baseColor, dstColor);

            insideLineRegions.Src.AddRange(srcBase.Right);
            insideLineRegions.Dst.AddRange(dstBase.Right);
            insideLineRegions.Base.AddRange(srcBase.Left);
            insideLineRegions.Base.AddRange(dstBase.Left);
        }

        static void AddChangedLines(
            DiffInsideLineRegions regions, List<DifferencesBlock> blocks,
            TextFile baseFile, TextFile contributorFile, int baseStartLine, int contributorStartLine,
            ArgbColor baseColor, ArgbColor contributorColor)
        {
            foreach (DifferencesBlock block in blocks)
            {
                foreach (ItemDiff line in block.Differences)
                {
                    // Only lines marked Changed get inside-line regions.
                    if (line.DiffType != DifferenceType.Changed)
                        continue;

                    RegionsInsideLineCalculator.CalculateRegionsInsideLine(
                        regions, baseFile, contributorFile,
                        ColorConfiguration.Value.GetInsideDiffColor(baseColor),
                        ColorConfiguration.Value.GetInsideDiffColor(contributorColor),
                        line.DifferencesInsideDiff,
                        baseStartLine + line.BasePosition - 1,
                        contributorStartLine + line.ComparePosition - 1);
                }
            }
        }

        static void AddSplitterRegions(
            SplitterRegions splitterRegions,
            ContributorManagerInfo srcInfo,
            ContributorManagerInfo baseInfo,
            ContributorManagerInfo dstInfo,
            ArgbColor color)
        {
            // The base takes part in both splitters: on the right of source-base and on the left
            // of base-destination.
            splitterRegions.SrcBase.Left.Add(ToRegion(srcInfo, color));
            splitterRegions.SrcBase.Right.Add(ToRegion(baseInfo, color));
            splitterRegions.BaseDst.Left.Add(ToRegion(baseInfo, color));
            splitterRegions.BaseDst.Right.Add(ToRegion(dstInfo, color));
        }

        static ColorTextRegion ToRegion(ContributorManagerInfo info, ArgbColor color)
        {
            return new ColorTextRegion(info.RealInitialPosition - 1, info.RealEndPosition, color);
        }

        static int AddConflictLines(List<int> mapping, int lastLine, int count, int virtualCount)
        {
            // The returned counter moves past real lines only; the padding of virtualCount minus
            // count, which is zero for the tallest side, takes no file lines.
            int result = MappingUtils.AddLinesToMapping(mapping, lastLine, count);
            MappingUtils.AddVirtualLinesToMapping(mapping, virtualCount - count);
            return result;
        }

        // The number of base lines up to the end of the conflict.
        static int GetBaseEnd(FileConflict conflict)
        {
            // Starting at the conflict's position means that a conflict with no blocks covers no
            // base lines.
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

            // This is the net gain per block, negative for removals; for example, base 5 to 8
            // replaced by compare 5 to 6 gives 1 minus 3, which is -2.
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
            // Source blocks come first, then destination blocks, and a null list is skipped.
            if (conflict.SrcDifferencesBlocks != null)
                foreach (DifferencesBlock block in conflict.SrcDifferencesBlocks)
                    yield return block;
            if (conflict.DstDifferencesBlocks != null)
                foreach (DifferencesBlock block in conflict.DstDifferencesBlocks)
                    yield return block;
        }
    }
}
