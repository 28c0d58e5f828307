// Stand-in for SearchMatch of the product's text diff library (Codice.CM.Client.Differences): where a searched text
// was found (line and columns, tabs counted as the tab spaces of the text box).
namespace Codice.CM.Client.Differences
{
    public class SearchMatch
    {
        public int Line;
        public int StartColumn;
        public int EndColumn;
    }
}
