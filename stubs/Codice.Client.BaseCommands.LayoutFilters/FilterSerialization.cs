// Stand-in for the client core (Codice.Client.BaseCommands.LayoutFilters): the text form the layout filters are kept in.
using System;
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    internal static class FilterSerialization
    {
        internal static string Join(params string[] parts)
        {
            return string.Join("|", Array.ConvertAll(parts, part => Uri.EscapeDataString(part ?? string.Empty)));
        }

        internal static string[] Split(string text)
        {
            return Array.ConvertAll(text.Split('|'), Uri.UnescapeDataString);
        }

        internal static string JoinList(IEnumerable<string> values)
        {
            return string.Join(",", values);
        }

        internal static List<string> SplitList(string text)
        {
            return text.Length == 0 ? new List<string>() : new List<string>(text.Split(','));
        }
    }
}
