/*
 * Works out which lines a semantic conflict's declaration covers in each contributor and in the
 * merge result. For each contributor, DeclarationRangesCalculatorByConflict decides whether the
 * declaration exists there, in which case its location span is read directly. Otherwise its start
 * line is mapped from another contributor's virtual lines into the wanted one, which yields a
 * one-line range. The results are packaged as ContributorDeclarationRanges for source, base and
 * destination, or as ResultDeclarationRange for the merged tree.
 */
using System;
using System.Collections.Generic;

using XDiffGui.Semantic;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Model.Sync
{
    public class ResultDeclarationRange
    {
        public Declaration Declaration { get; private set; }
        public DeclarationRange Range { get; private set; }

        public ResultDeclarationRange(Declaration declaration, DeclarationRange range)
        {
            Declaration = declaration;
            Range = range;
        }
    }

    public class ContributorDeclarationRanges
    {
        public Declaration Declaration { get; private set; }
        public DeclarationRange Source { get; private set; }
        public DeclarationRange Base { get; private set; }
        public DeclarationRange Destination { get; private set; }

        public ContributorDeclarationRanges(
            Declaration declaration,
            DeclarationRange srcRange, 
            DeclarationRange baseRange, 
            DeclarationRange dstRange)
        {
            Declaration = declaration;
            Source = srcRange;
            Base = baseRange;
            Destination = dstRange;
        }
    }

    static class DeclarationRangesCalculator
    {
        /// <summary>
        /// Spans the declaration's own start and end lines, so the range is only valid in the
        /// contributor the declaration was parsed from.
        /// </summary>
        internal static DeclarationRange GetDeclarationRange(Declaration declaration)
        {
            return new DeclarationRange(
                declaration.LocationSpan.StartLine,
                declaration.LocationSpan.EndLine);
        }

        /// <summary>
        /// Places a declaration that has no span in the target contributor. Its start line is
        /// looked up in leftMapping to get the virtual row index, and MappingUtils.FindNearestLine
        /// picks a line for that row from rightMapping. The range covers a single line, with start
        /// equal to end. A start line absent from leftMapping gives index -1.
        /// </summary>
        internal static DeclarationRange GetDeclarationRangeFrom(
            Declaration declaration,
            List<int> leftMapping,
            List<int> rightMapping)
        {
            int line = leftMapping.IndexOf(declaration.LocationSpan.StartLine);
            int result = MappingUtils.FindNearestLine(rightMapping, line);
            return new DeclarationRange(result, result);
        }
    }

    public static class DeclarationRangesCalculatorByConflict
    {
        /// <summary>
        /// The helpers below choose the reference declaration and each of the three ranges
        /// independently, from the conflict's diff types and multi-file flags.
        /// </summary>
        public static ContributorDeclarationRanges GetContributorDeclarationRanges(
            Conflict conflict,
            ThreeWayVirtualLinesMapping mapping)
        {
            return new ContributorDeclarationRanges(
                GetReferenceDeclaration(conflict),
                GetContributorDeclarationRange(conflict, mapping, Contributor.Source),
                GetContributorDeclarationRange(conflict, mapping, Contributor.Base),
                GetContributorDeclarationRange(conflict, mapping, Contributor.Destination));
        }

        public static DeclarationRange GetContributorDeclarationRange(
            Conflict conflict,
            ThreeWayVirtualLinesMapping mapping,
            Contributor contributor)
        {
            // Treats any contributor that is not Source or Base as Destination.
            if (contributor == Contributor.Source)
                return GetSrcContributorDeclarationRange(conflict, mapping);

            if (contributor == Contributor.Base)
                return GetBaseContributorDeclarationRange(conflict, mapping);

            return GetDstContributorDeclarationRange(conflict, mapping);
        }

        /// <summary>
        /// Tries the destination declaration id first and the source id only if the first is
        /// absent. Returns null when the result tree contains neither.
        /// </summary>
        public static ResultDeclarationRange GetResultDeclarationRange(Conflict conflict, TreeNode resultTree)
        {
            TreeNode resultDeclarationNode =
                TreeNodeFinder.FindNode(conflict.DstDiff.Declaration.Id, resultTree) ??
                TreeNodeFinder.FindNode(conflict.SrcDiff.Declaration.Id, resultTree);

            if (resultDeclarationNode == null)
                return null;

            return new ResultDeclarationRange(
                resultDeclarationNode.Declaration,
                DeclarationRangesCalculator.GetDeclarationRange(resultDeclarationNode.Declaration));
        }

        /// <summary>
        /// A multi-file destination diff is placed by mapping from destination lines to source
        /// lines. A source deletion's declaration is looked up in the base mapping and carried into
        /// source lines. Otherwise the source declaration's own span is used.
        /// </summary>
        static DeclarationRange GetSrcContributorDeclarationRange(Conflict conflict, ThreeWayVirtualLinesMapping mapping)
        {
            if (conflict.IsDstDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.DstDiff.Declaration,
                    mapping.Dst,
                    mapping.Src);

            if (conflict.SrcDiff.Type == DifferenceType.Deleted)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.SrcDiff.Declaration,
                    mapping.Base,
                    mapping.Src);

            return DeclarationRangesCalculator.GetDeclarationRange(conflict.SrcDiff.Declaration);
        }

        /// <summary>
        /// Runs its checks in a fixed order: multi-file destination, then multi-file source, then
        /// the destination's diff type. A destination deletion takes the source's base declaration
        /// when the source changed, and the source declaration otherwise. Any other non-Added
        /// destination diff must be a DiffChanged, since the as cast would otherwise yield null and
        /// throw.
        /// </summary>
        static DeclarationRange GetBaseContributorDeclarationRange(
            Conflict conflict, ThreeWayVirtualLinesMapping mapping)
        {
            if (conflict.IsDstDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.DstDiff.Declaration,
                    mapping.Dst,
                    mapping.Base);

            if (conflict.IsSrcDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.SrcDiff.Declaration,
                    mapping.Src,
                    mapping.Base);

            if (conflict.DstDiff.Type == DifferenceType.Deleted)
            {
                Declaration declaration = conflict.SrcDiff is DiffChanged ?
                    (conflict.SrcDiff as DiffChanged).BaseDeclaration :
                    conflict.SrcDiff.Declaration;

                return DeclarationRangesCalculator.GetDeclarationRange(declaration);
            }

            if (conflict.DstDiff.Type != DifferenceType.Added)
                return DeclarationRangesCalculator.GetDeclarationRange(
                    (conflict.DstDiff as DiffChanged).BaseDeclaration);

            // The destination added the declaration, so the base has none, and its position is
            // mapped from destination lines into base lines.
            return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                  conflict.DstDiff.Declaration,
                  mapping.Dst,
                  mapping.Base);
        }

        /// <summary>
        /// Maps from source lines only when the source diff alone is multi-file. A destination
        /// deletion is mapped from base lines to destination lines. Otherwise the destination
        /// declaration's own span is used.
        /// </summary>
        static DeclarationRange GetDstContributorDeclarationRange(
            Conflict conflict, ThreeWayVirtualLinesMapping mapping)
        {
            if (conflict.IsSrcDiffMultiFile() && !conflict.IsDstDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.SrcDiff.Declaration,
                    mapping.Src,
                    mapping.Dst);

            if (conflict.DstDiff.Type == DifferenceType.Deleted)
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.DstDiff.Declaration,
                    mapping.Base,
                    mapping.Dst);

            return DeclarationRangesCalculator.GetDeclarationRange(conflict.DstDiff.Declaration);
        }

        /// <summary>
        /// Follows the same priority as the range helpers: the multi-file side comes first, with
        /// destination ahead of source. When the destination deleted the declaration, the source
        /// one is used.
        /// </summary>
        static Declaration GetReferenceDeclaration(Conflict conflict)
        {
            if (conflict.IsDstDiffMultiFile())
                return conflict.DstDiff.Declaration;

            if (conflict.IsSrcDiffMultiFile())
                return conflict.SrcDiff.Declaration;

            if (conflict.DstDiff.Type == DifferenceType.Deleted)
                return conflict.SrcDiff.Declaration;

            return conflict.DstDiff.Declaration;
        }
    }
}
