// Stand-in for ConvertSetting of the client core (Codice.Utils): lists kept as one setting, joined by a separator.
using System;
using System.Collections.Generic;

namespace Codice.Utils
{
    public static class ConvertSetting
    {
        public static string ToString(List<string> values, string separator)
        {
            return values == null ? string.Empty : string.Join(separator, values);
        }

        public static List<string> ToList(string value, string separator)
        {
            return string.IsNullOrEmpty(value) ?
                new List<string>() :
                new List<string>(value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
