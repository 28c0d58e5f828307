/*
 * Holds help text with its markup removed, plus format and link spans into it.
 */
using System.Collections.Generic;

namespace PlasticGui.Help
{
    public class HelpData
    {
        public string CleanText;
        public List<HelpFormat> FormattedBlocks = new List<HelpFormat>();
        public List<HelpLink> Links = new List<HelpLink>();
    }
}
