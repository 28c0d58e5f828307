/*
 * Parses a view type name, ignoring case, and yields None on failure.
 */
using System;

namespace PlasticGui
{
    public static class ViewTypeParser
    {
        public static bool TryParse(string text, out ViewType viewType)
        {
            // IsDefined rejects numeric text such as "999", which Enum.TryParse accepts even
            // though no member has that value.
            if (Enum.TryParse(text, true, out viewType) &&
                Enum.IsDefined(typeof(ViewType), viewType))
                return true;

            viewType = ViewType.None;
            return false;
        }
    }
}
