// Stand-in for ConfigurationSection of the product's client core (Codice.Utils): the entries of one section of a .conf file.
using System.Collections.Generic;

namespace Codice.Utils
{
    public class ConfigurationSection
    {
        public ConfigurationSection(Dictionary<string, string> entries)
        {
            mEntries = entries;
        }

        public string GetString(string key)
        {
            string result;
            return mEntries.TryGetValue(key, out result) ? result : null;
        }

        readonly Dictionary<string, string> mEntries;
    }
}
