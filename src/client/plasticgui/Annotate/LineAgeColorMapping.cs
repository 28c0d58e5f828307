/*
 * Assigns each distinct line timestamp a color from a gradient between two colors, ordered from
 * earliest to latest timestamp, so lines changed at the same moment share a color.
 * ProcessAnnotatedLines must run before GetColorForLine for the same lines. The mapping lives in
 * one dictionary that later calls add to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Commands;
using Codice.CM.Client.Differences.Graphic;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public class LineAgeColorMapping
    {
        public LineAgeColorMapping(
            ArgbColor srcColor,
            ArgbColor dstColor)
        {
            mSrcColor = srcColor;
            mDstColor = dstColor;
        }

        public void ProcessAnnotatedLines(List<AnnotatedLine> annotatedLines)
        {
            foreach (AnnotatedLine annotatedLine in annotatedLines)
            {
                // Indexer assignment removes duplicate timestamps; the colors are filled in after
                // sorting.
                mDatesMapping[GetLineDate(annotatedLine)] = null;
            }

            List<DateTime> dates =
                new List<DateTime>(mDatesMapping.Keys);

            dates.Sort();

            // One color per distinct timestamp, e.g. three distinct dates get three gradient
            // steps, with the earliest date taking the first.
            List<ArgbColor> colors = ColorGradient.GetGradients(
                mSrcColor, mDstColor, dates.Count);

            for (int i = 0; i < dates.Count; i++)
            {
                mDatesMapping[dates[i]] = colors[i];
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a line whose timestamp was never processed.
        /// </summary>
        public ArgbColor GetColorForLine(AnnotatedLine annotatedLine)
        {
            return mDatesMapping[GetLineDate(annotatedLine)];
        }

        DateTime GetLineDate(AnnotatedLine annotatedLine)
        {
            return annotatedLine.AnnotateInfo.Rev.LocalTimeStamp;
        }

        ArgbColor mSrcColor;
        ArgbColor mDstColor;

        Dictionary<DateTime, ArgbColor> mDatesMapping =
            new Dictionary<DateTime, ArgbColor>();
    }
}
