// Stand-in for ConfigurationSection of the client core (Codice.Utils): the "key=value" entries of one section
// ("[name]" lines start a section; the lines before the first one are the section "") of a .conf file.
using System;
using System.Collections.Generic;

namespace Codice.Utils
{
    public class ConfigurationSection
    {
        public IEnumerable<string> GetKeys()
        {
            return new List<string>(mEntries.Keys);
        }

        public DateTime GetDateTime(string key, long defaultTicks)
        {
            string value;
            long ticks;
            return new DateTime(
                mEntries.TryGetValue(key, out value) && long.TryParse(value, out ticks) ?
                    ticks : defaultTicks);
        }

        public void SetDateTime(string key, DateTime value)
        {
            mEntries[key] = value.Ticks.ToString();
        }

        internal readonly Dictionary<string, string> mEntries = new Dictionary<string, string>();
    }
}
