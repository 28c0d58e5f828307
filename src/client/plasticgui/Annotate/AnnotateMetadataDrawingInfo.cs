/*
 * Gives each annotated line a one-line color region, from index i to i+1, colored by the line's
 * timestamp on a gradient between NEW_COLOR and OLD_COLOR, so lines sharing a timestamp share a
 * color.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Client.Differences.Graphic;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public static class AnnotateMetadataDrawingInfo
    {
        public static List<ColorTextRegion> CalculateRegions(List<AnnotatedLine> annotatedLines)
        {
            LineAgeColorMapping colorMapping = new LineAgeColorMapping(
                NEW_COLOR, OLD_COLOR);

            // All lines are processed first so every timestamp has a color before the per-line
            // lookups.
            colorMapping.ProcessAnnotatedLines(annotatedLines);

            List<ColorTextRegion> result = new List<ColorTextRegion>();
            for (int i = 0; i < annotatedLines.Count; i++)
            {
                ArgbColor color = colorMapping.GetColorForLine(annotatedLines[i]);

                result.Add(new ColorTextRegion(
                    i, i + 1, color));
            }

            return result;
        }

        static readonly ArgbColor NEW_COLOR = new ArgbColor(255, 253, 88, 88);
        static readonly ArgbColor OLD_COLOR = new ArgbColor(255, 54, 205, 64);
    }
}
