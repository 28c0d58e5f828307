// Stand-in for the product's text diff library (Codice.CM.Client.Differences.Merge): the text
// conflicts between the blocks two contributors changed from the same base.
using System.Collections.Generic;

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
                    Type = overlapping.Count == 0 ? FileConflictTypes.NoSrcNoDstConflictLines : FileConflictTypes.Contents,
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

        // Every changed block is a conflict of the merge; the ones both contributors changed need
        // the user (Manual).
        public static ConflictCollection GenerateFileMerge(
            List<DifferencesBlock> srcBlocks, List<DifferencesBlock> dstBlocks,
            MergeResolutionType resolutionType, bool bSplitConflictBlock)
        {
            ConflictCollection result = GenerateConflictsFromBoth(srcBlocks, dstBlocks, false);
            foreach (FileConflict conflict in result.Conflicts)
            {
                if (conflict.Type == FileConflictTypes.Contents)
                    conflict.Type = FileConflictTypes.Manual;
            }
            return result;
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
