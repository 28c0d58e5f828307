/*
 * Contract notified with a list of ColorTextRegion for the result and its
 * MergeVirtualLinesMapping.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui.Merge
{
    public interface IResultDrawingInfoChangeListener
    {
        void UpdateResultDrawingInfo(List<ColorTextRegion> resultRegions, MergeVirtualLinesMapping mapping);
    }
}
