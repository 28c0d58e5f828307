// Stand-in for ConvertSetting of the product's client core (Codice.Utils): a list kept in one setting, joined by a separator.
using System;
using System.Collections.Generic;

namespace Codice.Utils
{
    public static class ConvertSetting
    {
        public static List<string> ToList(string setting, string separator)
        {
            if (string.IsNullOrEmpty(setting))
                return new List<string>();

            return new List<string>(setting.Split(new string[] { separator }, StringSplitOptions.None));
        }

        public static List<Guid> ToGuidList(string setting, string separator)
        {
            return ToList(setting, separator).ConvertAll(value => new Guid(value));
        }

        public static string ToString<T>(List<T> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
