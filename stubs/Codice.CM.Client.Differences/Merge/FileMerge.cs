// Stand-in for the product's text diff library (Codice.CM.Client.Differences.Merge): the text
// conflicts between the blocks two contributors changed from the same base.
using System.Collections.Generic;
using System.Linq;

namespace Codice.CM.Client.Differences.Merge
{
    public static class FileMerge
    {
        // Each group of source and destination blocks whose base lines overlap is a conflict
        // (Contents); a block only one side changed is a conflict without conflicting lines. With
        // inverseFileMerge the source blocks are taken as the destination ones and the other way round.
        public static ConflictCollection GenerateConflictsFromBoth(
            List<DifferencesBlock> srcBlocks, List<DifferencesBlock> dstBlocks, bool inverseFileMerge)
        {
            if (inverseFileMerge)
                return GenerateConflictsFromBoth(dstBlocks, srcBlocks, false);

            ConflictCollection result = new ConflictCollection();
            List<DifferencesBlock> pendingDst = new List<DifferencesBlock>(dstBlocks);

            foreach (DifferencesBlock src in srcBlocks)
            {
                List<DifferencesBlock> overlapping = pendingDst.FindAll(dst => Overlap(src, dst));
                pendingDst.RemoveAll(overlapping.Contains);

                result.Conflicts.Add(new FileConflict {
                    Type = overlapping.Count == 0 ? FileConflictTypes.NoSrcNoDstConflictLines : FileConflictTypes.Manual,
                    SrcDifferencesBlocks = new List<DifferencesBlock> { src },
                    DstDifferencesBlocks = overlapping });
            }

            foreach (DifferencesBlock dst in pendingDst)
                result.Conflicts.Add(new FileConflict {
                    Type = FileConflictTypes.NoSrcNoDstConflictLines,
                    SrcDifferencesBlocks = new List<DifferencesBlock>(),
                    DstDifferencesBlocks = new List<DifferencesBlock> { dst } });

            result.Conflicts.Sort(new ByBasePosition());
            return result;
        }

        public static ConflictCollection GenerateConflictsFromOne(
            List<DifferencesBlock> blocks, bool isSourceContributor)
        {
            List<DifferencesBlock> none = new List<DifferencesBlock>();
            return GenerateConflictsFromBoth(blocks, none, !isSourceContributor);
        }

        // Every changed block is a conflict of the merge; the resolution type tells which ones merge by
        // themselves: onlyone, onlysrc and onlydst merge the file only when one contributor (the named one)
        // changed it and leave every conflict to the user otherwise; forced also merges the conflicts both
        // contributors changed alike; try (and automatic) merge each conflict only one contributor changed.
        // With bSplitConflictBlock a conflict whose contributors changed the same lines one by one is split
        // into a conflict a line.
        public static ConflictCollection GenerateFileMerge(
            List<DifferencesBlock> srcBlocks, List<DifferencesBlock> dstBlocks,
            MergeResolutionType resolutionType, bool bSplitConflictBlock)
        {
            ConflictCollection result = GenerateConflictsFromBoth(srcBlocks, dstBlocks, false);
            if (bSplitConflictBlock)
                result.Conflicts = Split(result.Conflicts);

            bool bAllManual =
                (resolutionType == MergeResolutionType.OnlyOne && srcBlocks.Count > 0 && dstBlocks.Count > 0) ||
                (resolutionType == MergeResolutionType.OnlySrc && dstBlocks.Count > 0) ||
                (resolutionType == MergeResolutionType.OnlyDst && srcBlocks.Count > 0);

            foreach (FileConflict conflict in result.Conflicts)
            {
                if (bAllManual)
                    conflict.Type = FileConflictTypes.Manual;
                else if (resolutionType == MergeResolutionType.Force && IsChangedAlike(conflict))
                    conflict.Type = FileConflictTypes.NoSrcNoDstConflictLines;
            }
            return result;
        }

        static System.Collections.ArrayList Split(System.Collections.ArrayList conflicts)
        {
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            foreach (FileConflict conflict in conflicts)
            {
                if (conflict.Type != FileConflictTypes.Manual || !IsLineByLine(conflict))
                {
                    result.Add(conflict);
                    continue;
                }

                for (int i = 0; i < conflict.SrcDifferencesBlocks[0].Differences.Count; i++)
                    result.Add(new FileConflict {
                        Type = FileConflictTypes.Manual,
                        SrcDifferencesBlocks = new List<DifferencesBlock> { LineBlock(conflict.SrcDifferencesBlocks[0], i) },
                        DstDifferencesBlocks = new List<DifferencesBlock> { LineBlock(conflict.DstDifferencesBlocks[0], i) } });
            }
            return result;
        }

        // One block each, changing the same base lines line by line.
        static bool IsLineByLine(FileConflict conflict)
        {
            return HasOneBlockEachOnTheSameBaseLines(conflict) &&
                conflict.SrcDifferencesBlocks[0].Differences.TrueForAll(d => d.DiffType == DifferenceType.Changed) &&
                conflict.DstDifferencesBlocks[0].Differences.TrueForAll(d => d.DiffType == DifferenceType.Changed);
        }

        static DifferencesBlock LineBlock(DifferencesBlock block, int line)
        {
            ItemDiff diff = block.Differences[line];
            return new DifferencesBlock {
                InitialBasePosition = diff.BasePosition, EndBasePosition = diff.BasePosition,
                InitialComparePosition = diff.ComparePosition, EndComparePosition = diff.ComparePosition,
                Differences = new List<ItemDiff> { diff } };
        }

        static bool IsChangedAlike(FileConflict conflict)
        {
            return HasOneBlockEachOnTheSameBaseLines(conflict) &&
                conflict.SrcDifferencesBlocks[0].Differences.ConvertAll(d => d.NewData).SequenceEqual(
                    conflict.DstDifferencesBlocks[0].Differences.ConvertAll(d => d.NewData));
        }

        static bool HasOneBlockEachOnTheSameBaseLines(FileConflict conflict)
        {
            if (conflict.SrcDifferencesBlocks.Count != 1 || conflict.DstDifferencesBlocks.Count != 1)
                return false;

            DifferencesBlock src = conflict.SrcDifferencesBlocks[0];
            DifferencesBlock dst = conflict.DstDifferencesBlocks[0];
            return src.InitialBasePosition == dst.InitialBasePosition && src.EndBasePosition == dst.EndBasePosition;
        }

        // Where the contributor moved the base lines it deleted in the conflict currentConflict: the
        // lines (on the contributor, from 1) of another of its blocks adding them (see FileDiff.GetMoveInfo).
        public static DifferenceRange FoundMoveText(
            bool isSourceContributor, int currentConflict, ConflictCollection fileConflicts,
            ComparisonMethodTypes comparisonMethod, double errorRate, int minLines)
        {
            List<DifferencesBlock> blocks = new List<DifferencesBlock>();
            foreach (FileConflict conflict in fileConflicts.Conflicts)
                blocks.AddRange(isSourceContributor ? conflict.SrcDifferencesBlocks : conflict.DstDifferencesBlocks);

            FileConflict current = (FileConflict)fileConflicts.Conflicts[currentConflict];
            List<DifferencesBlock> deleting = isSourceContributor ?
                current.SrcDifferencesBlocks : current.DstDifferencesBlocks;

            foreach (MoveBlock move in FileDiff.GetMoveInfo(blocks, comparisonMethod, errorRate, minLines))
            {
                if (deleting.Exists(block => block.InitialBasePosition <= move.BaseRange.StartLine
                        && move.BaseRange.EndLine <= block.EndBasePosition))
                    return move.CompareRange;
            }

            return null;
        }

        class ByBasePosition : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                return ((FileConflict)x).GetConflictPreviousPosition().CompareTo(
                    ((FileConflict)y).GetConflictPreviousPosition());
            }
        }

        // Base lines are taken as gaps from 0: a block covers the gaps of its lines, an empty one
        // the gap it comes after; blocks touching an empty one overlap it.
        static bool Overlap(DifferencesBlock a, DifferencesBlock b)
        {
            int aLow = a.GetBaseLinesBefore();
            int aHigh = System.Math.Max(a.EndBasePosition, aLow);
            int bLow = b.GetBaseLinesBefore();
            int bHigh = System.Math.Max(b.EndBasePosition, bLow);

            if (aLow == aHigh || bLow == bHigh)
                return aLow <= bHigh && bLow <= aHigh;

            return aLow < bHigh && bLow < aHigh;
        }
    }
}
