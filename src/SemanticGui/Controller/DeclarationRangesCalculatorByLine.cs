/*
 * Takes a line in one of the four parsed trees (source, base, destination, result), finds the
 * declaration at that line and works out where the same declaration sits in the other trees so the
 * panes can be synchronized. Declarations are matched across trees by Id. A contributor that lacks
 * the declaration gets a range projected from another contributor's range through the three-way
 * virtual line mapping. The result gets a range only when it holds the declaration itself.
 */
using Codice.CM.Client.Differences.Graphic;
using FileTrees = Codice.CM.SemanticMerge.SemanticMergeSource.FileTrees;
using Codice.Tree;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model.Sync
{
    public static class DeclarationRangesCalculatorByLine
    {
        /// <summary>
        /// Both out values stay null when no declaration covers the line. Otherwise
        /// contributorRanges is always built, though any of its three ranges and resultRange may be
        /// null.
        /// </summary>
        public static void GetDeclarationRanges(FileTrees fileTrees, ThreeWayVirtualLinesMapping mapping,
            SyncDeclarationFrom syncDeclarationFrom, int line,
            out ContributorDeclarationRanges contributorRanges, out ResultDeclarationRange resultRange)

        {
            contributorRanges = null;
            resultRange = null;

            // The reference tree is the one the line number belongs to; an unrecognized
            // SyncDeclarationFrom value yields null here.
            TreeNode referenceTree = GetReferenceTree(fileTrees, syncDeclarationFrom);

            Declaration referenceDeclaration = DeclarationFinder.FindDeclaration(referenceTree, line);

            if (referenceDeclaration == null)
                return;

            contributorRanges = GetContributorDeclarationRanges(
                fileTrees, mapping, referenceTree, referenceDeclaration);

            resultRange = GetResultDeclarationRange(
                fileTrees, referenceTree, referenceDeclaration);
        }

        static ContributorDeclarationRanges GetContributorDeclarationRanges(
            FileTrees fileTrees,
            ThreeWayVirtualLinesMapping mapping,
            TreeNode referenceTree,
            Declaration referenceDeclaration)
        {
            Declaration srcDeclaration = GetDeclaration(
                fileTrees.Src, referenceTree, referenceDeclaration);

            Declaration baseDeclaration = GetDeclaration(
                fileTrees.Base, referenceTree, referenceDeclaration);

            Declaration dstDeclaration = GetDeclaration(
                fileTrees.Dst, referenceTree, referenceDeclaration);

            return new ContributorDeclarationRanges(
                referenceDeclaration,
                GetSrcContributorDeclarationRange(
                    srcDeclaration, baseDeclaration, dstDeclaration, mapping),
                GetBaseContributorDeclarationRange(
                    srcDeclaration, baseDeclaration, dstDeclaration, mapping),
                GetDstContributorDeclarationRange(
                    srcDeclaration, baseDeclaration, dstDeclaration, mapping));
        }

        /// <summary>
        /// The source range tries its own declaration, then a projection from base, then one from
        /// destination. For example, if the declaration was deleted in source but is present in
        /// base, the base range is mapped from mapping.Base positions to mapping.Src positions. The
        /// result is null when no contributor has the declaration.
        /// </summary>
        static DeclarationRange GetSrcContributorDeclarationRange(
            Declaration srcDeclaration, Declaration baseDeclaration, Declaration dstDeclaration,
            ThreeWayVirtualLinesMapping mapping)
        {
            if (srcDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRange(srcDeclaration);

            if (baseDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    baseDeclaration, mapping.Base, mapping.Src);

            if (dstDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    dstDeclaration, mapping.Dst, mapping.Src);

            return null;
        }

        /// <summary>
        /// Base tries its own declaration, then destination, then source, mapping into mapping.Base
        /// positions.
        /// </summary>
        static DeclarationRange GetBaseContributorDeclarationRange(
            Declaration srcDeclaration, Declaration baseDeclaration, Declaration dstDeclaration,
            ThreeWayVirtualLinesMapping mapping)
        {
            if (baseDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRange(baseDeclaration);

            if (dstDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    dstDeclaration, mapping.Dst, mapping.Base);

            if (srcDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    srcDeclaration, mapping.Src, mapping.Base);

            return null;
        }

        /// <summary>
        /// Destination tries its own declaration, then base, then source, mapping into mapping.Dst
        /// positions.
        /// </summary>
        static DeclarationRange GetDstContributorDeclarationRange(
            Declaration srcDeclaration, Declaration baseDeclaration, Declaration dstDeclaration,
            ThreeWayVirtualLinesMapping mapping)
        {
            if (dstDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRange(dstDeclaration);

            if (baseDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    baseDeclaration, mapping.Base, mapping.Dst);

            if (srcDeclaration != null)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    srcDeclaration, mapping.Src, mapping.Dst);

            return null;
        }

        /// <summary>
        /// The result gets no projection: if the merged result lacks the declaration, its range is
        /// null.
        /// </summary>
        static ResultDeclarationRange GetResultDeclarationRange(
            FileTrees fileTrees, TreeNode referenceTree, Declaration referenceDeclaration)
        {
            Declaration resultDeclaration = GetDeclaration(
                    fileTrees.Result, referenceTree, referenceDeclaration);

            if (resultDeclaration == null)
                return null;

            return new ResultDeclarationRange(
                resultDeclaration, 
                DeclarationRangesCalculator.GetDeclarationRange(resultDeclaration));
        }

        static TreeNode GetReferenceTree(FileTrees fileTrees, SyncDeclarationFrom syncDeclarationFrom)
        {
            switch (syncDeclarationFrom)
            {
                case SyncDeclarationFrom.Source:
                    return fileTrees.Src;
                case SyncDeclarationFrom.Base:
                    return fileTrees.Base;
                case SyncDeclarationFrom.Destination:
                    return fileTrees.Dst;
                case SyncDeclarationFrom.Result:
                    return fileTrees.Result;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Trees are compared by reference, so the reference tree returns the exact declaration
        /// found by line without a second search. Any other tree is searched by the declaration Id,
        /// and null means that tree has no such declaration.
        /// </summary>
        static Declaration GetDeclaration(TreeNode tree, TreeNode referenceTree, Declaration referenceDeclaration)
        {
            if (tree == referenceTree)
                return referenceDeclaration;

            TreeNode node = TreeNodeFinder.FindNode(referenceDeclaration.Id, tree);

            if (node == null)
                return null;

            return node.Declaration;
        }
    }
}
