/*
 * Bundles what a three-way merge view needs to draw: the overall virtual-line mapping,
 * per-declaration mappings, merge regions, inside-line regions, splitter regions and icons. The
 * constructor sets everything except MergeIcons, a public field that stays null until a caller
 * assigns it; the rest are read-only. DeclarationThreeWayVirtualLinesMappings is a cache of
 * mappings, keyed by declaration id, that callers fill and query.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class DrawingInfo
    {
        public MergeIcons MergeIcons;

        ThreeWayVirtualLinesMapping mMapping;
        DeclarationThreeWayVirtualLinesMappings mDeclarationMappings;
        MergeRegions mMergeRegions;
        MergeInsideLineRegions mInsideLineRegions;
        SplitterRegions mSplitterRegions;

        public ThreeWayVirtualLinesMapping Mapping { get { return mMapping; } }
        public DeclarationThreeWayVirtualLinesMappings DeclarationMappings { get { return mDeclarationMappings; } }
        public MergeRegions MergeRegions { get { return mMergeRegions; } }
        public MergeInsideLineRegions InsideLineRegions { get { return mInsideLineRegions; } }
        public SplitterRegions SplitterRegions { get { return mSplitterRegions; } }

        public DrawingInfo(
            ThreeWayVirtualLinesMapping mapping,
            DeclarationThreeWayVirtualLinesMappings declarationMappings,
            MergeRegions mergeRegions, 
            MergeInsideLineRegions insideLineRegions, 
            SplitterRegions splitterRegions)
        {
            mMapping = mapping;
            mDeclarationMappings = declarationMappings;
            mMergeRegions = mergeRegions;
            mInsideLineRegions = insideLineRegions;
            mSplitterRegions = splitterRegions;
        }
    }

    public class DeclarationThreeWayVirtualLinesMappings
    {
        /// <summary>
        /// Returns null rather than throwing when no mapping was stored for the id, so callers must
        /// check the result.
        /// </summary>
        public ThreeWayVirtualLinesMapping GetThreeWayVirtualLinesMapping(long declarationId)
        {
            ThreeWayVirtualLinesMapping mapping;
            if (mCache.TryGetValue(declarationId, out mapping))
            {
                return mapping;
            }

            return null;
        }

        public void AddThreeWayVirtualLinesMapping(long declarationId, ThreeWayVirtualLinesMapping mapping)
        {
            // A repeated id is ignored, so the first mapping stored for a declaration wins.
            if (mCache.ContainsKey(declarationId))
                return;

            mCache.Add(declarationId, mapping);
        }

        /// <summary>
        /// Nothing here removes entries, so they last as long as this object.
        /// </summary>
        Dictionary<long, ThreeWayVirtualLinesMapping> mCache =
            new Dictionary<long, ThreeWayVirtualLinesMapping>();
    }
}
