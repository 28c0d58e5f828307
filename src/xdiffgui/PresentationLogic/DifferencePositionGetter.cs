/*
 * Finds the first diff region that lies within a difference's declaration. Deleted declarations
 * are looked up on the left side and added ones on the right. Other kinds are treated as
 * DiffChanged and matched against whichever side's file matches fileIdentifier, and -1 means no
 * region was found.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;

namespace XDiffGui.Semantic
{
    public static class DifferencePositionGetter
    {
        public static int GetFirstDiffRegionPosition(
            Difference difference, string fileIdentifier, DiffRegions diffRegions)
        {
            if (difference.Type == DifferenceType.Deleted)
            {
                // Added and deleted differences are located by the single line just after
                // StartLine, through the containment rule of DifferenceOfRealLineProvider.
                return DifferenceOfRealLineProvider.GetDifference(
                    difference.Declaration.LocationSpan.StartLine + 1, diffRegions.Left);
            }
            if (difference.Type == DifferenceType.Added)
            {
                return DifferenceOfRealLineProvider.GetDifference(
                    difference.Declaration.LocationSpan.StartLine + 1, diffRegions.Right);
            }

            // Any kind other than Added or Deleted must be a DiffChanged here; anything else
            // throws InvalidCastException.
            DiffChanged diffChanged = (DiffChanged)difference;
            // A single-file change, or a multi-file change whose base lives in the requested file,
            // is looked up on the left using the base declaration's span.
            if (!diffChanged.IsMultiFile() ||
                diffChanged.BaseDeclaration.FileIdentifier == fileIdentifier)
            {
                return GetFirstDifference(diffChanged.BaseDeclaration.LocationSpan.StartLine,
                    diffChanged.BaseDeclaration.LocationSpan.EndLine + 1, diffRegions.Left);
            }

            if (!diffChanged.IsMultiFile() ||
                diffChanged.Declaration.FileIdentifier == fileIdentifier)
            {
                return GetFirstDifference(difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1, diffRegions.Right);
            }

            return -1;
        }

        /// <summary>
        /// Returns the first region that fits entirely within [startLine, endLine]; a region that
        /// only overlaps is skipped. With span 10..21, region (12,15) matches but region (9,15)
        /// does not.
        /// </summary>
        static int GetFirstDifference(int startLine, int endLine, List<ColorTextRegion> regions)
        {
            int difference = -1;
            if (regions == null)
                return difference;
            if (regions.Count == 0)
                return difference;

            for (int i = 0; i < regions.Count; i++)
            {
                if (startLine <= regions[i].InitialLine && endLine >= regions[i].EndLine)
                    return i;
            }
            return difference;
        }
    }
}
