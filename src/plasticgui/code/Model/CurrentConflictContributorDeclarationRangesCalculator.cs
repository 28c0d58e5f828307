/*
 * Computes the four declaration ranges shown for the current conflict: one for Source, one for
 * Destination, and two for Base, one beside each contributor. Source and Destination ranges come
 * straight from DeclarationRangesCalculatorByConflict. The two Base ranges come from the private
 * helpers, which handle multi-file diffs first and otherwise derive Base from that contributor's
 * own difference. All four are packed into a CurrentConflictContributorDeclarationRanges.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui.Model.Sync;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class CurrentConflictContributorDeclarationRangesCalculator
    {
        public static CurrentConflictContributorDeclarationRanges GetContributorDeclarationRanges(
            Conflict conflict, ThreeWayVirtualLinesMapping mapping)
        {
            DeclarationRange srcDeclarationRange =
                DeclarationRangesCalculatorByConflict.GetContributorDeclarationRange(
                    conflict, mapping, Contributor.Source);

            DeclarationRange srcBaseDeclarationRange =
                GetBaseContributorDeclarationRangeFromSrcRange(conflict, mapping);

            DeclarationRange baseDstDeclarationRange =
                GetBaseContributorDeclarationRangeFromDstRange(conflict, mapping);

            DeclarationRange dstDeclarationRange =
                DeclarationRangesCalculatorByConflict.GetContributorDeclarationRange(
                    conflict, mapping, Contributor.Destination);

            return new CurrentConflictContributorDeclarationRanges(
                srcDeclarationRange,
                srcBaseDeclarationRange,
                baseDstDeclarationRange,
                dstDeclarationRange);
        }

        static DeclarationRange GetBaseContributorDeclarationRangeFromSrcRange(
            Conflict conflict, ThreeWayVirtualLinesMapping mapping)
        {
            // A multi-file Destination diff takes priority in both helpers. When it applies, both
            // Base ranges come out identical, mapped from the Destination declaration into Base
            // lines.
            if (conflict.IsDstDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.DstDiff.Declaration, mapping.Dst, mapping.Base);

            // Otherwise a multi-file Source diff maps the Source declaration into Base lines.
            if (conflict.IsSrcDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.SrcDiff.Declaration, mapping.Src, mapping.Base);

            // Neither diff is multi-file, so Base is derived from the Source difference.
            return GetBaseContributorDeclarationRange(
                conflict.SrcDiff, mapping.Base, mapping.Src);
        }

        static DeclarationRange GetBaseContributorDeclarationRangeFromDstRange(
            Conflict conflict, ThreeWayVirtualLinesMapping mapping)
        {
            if (conflict.IsDstDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    conflict.DstDiff.Declaration, mapping.Dst, mapping.Base);

            if (conflict.IsSrcDiffMultiFile())
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                   conflict.SrcDiff.Declaration, mapping.Src, mapping.Base);

            // This fallback is the only difference from the Source-side helper.
            return GetBaseContributorDeclarationRange(
               conflict.DstDiff, mapping.Base, mapping.Dst);
        }

        /// <summary>
        /// Finds where the declaration sits in Base, chosen by difference type. Both callers pass
        /// Base as leftMapping and the contributor as rightMapping.
        /// </summary>
        static DeclarationRange GetBaseContributorDeclarationRange(
            Difference difference,
            List<int> leftMapping,
            List<int> rightMapping)
        {
            // An added declaration is translated from contributor lines into Base lines. The
            // arguments are passed right then left, the same order as the multi-file calls.
            if (difference.Type == DifferenceType.Added)
            {
                return DeclarationRangesCalculator.GetDeclarationRangeFrom(
                    difference.Declaration,
                    rightMapping, leftMapping);
            }

            // A deleted declaration's range is taken as-is, with no mapping.
            if (difference.Type == DifferenceType.Deleted)
                return DeclarationRangesCalculator.GetDeclarationRange(difference.Declaration);

            // Any other type must be a DiffChanged for this cast, and its BaseDeclaration is used.
            return DeclarationRangesCalculator.GetDeclarationRange(
                ((DiffChanged)difference).BaseDeclaration);
        }
  }
}
