using System.Collections.Generic;
using Codice.CM.Client.Differences.Graphic;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    /// <summary>
    /// Holds the annotate metadata column: its text, per-line color regions, and the longest line's
    /// index and text.
    /// </summary>
    public class AnnotateMetadata
    {
        public string Content;
        public List<ColorTextRegion> Regions;
        public int LongestLineIndex;
        public string LongestLineContent;
    }
}
