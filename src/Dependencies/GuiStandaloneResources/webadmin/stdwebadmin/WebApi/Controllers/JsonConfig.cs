/*
 * A ConfigEntry is either a leaf holding Value or a group holding Items, depending on which
 * constructor made it; the other field stays null. JsonConfig maps a list of entries to a nested
 * JObject and back. On write, entries with null Items become string properties and groups become
 * nested objects; on read, object tokens become groups and anything else becomes a string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace WebAdmin.WebApi.Controllers.Config
{
    public class ConfigEntry
    {
        public readonly string Name;
        public readonly string Value;
        public readonly List<ConfigEntry> Items;

        public ConfigEntry(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public ConfigEntry(string name, List<ConfigEntry> items)
        {
            Name = name;
            Items = items;
        }
    }
}

namespace WebAdmin.WebApi.Controllers.Config
{
    internal static class JsonConfig
    {
        internal static JObject BuildJsonObject(List<ConfigEntry> configEntries)
        {
            JObject jsonObject = new JObject();

            foreach (ConfigEntry configEntry in configEntries)
            {
                if (configEntry.Items == null)
                {
                    jsonObject.Add(new JProperty(configEntry.Name, configEntry.Value));
                    continue;
                }

                // JObject.Add throws ArgumentException if two entries at the same level share a
                // name.
                jsonObject.Add(configEntry.Name, BuildJsonObject(configEntry.Items));
            }

            return jsonObject;
        }

        internal static List<ConfigEntry> ReadJsonObject(JObject obj)
        {
            List<ConfigEntry> configEntries = new List<ConfigEntry>();

            foreach (KeyValuePair<string, JToken> jToken in obj)
            {
                string key = jToken.Key;
                // A JSON null reads back as a null Value, matching a leaf that was saved with a
                // null Value.
                ConfigEntry configEntry = jToken.Value.Type == JTokenType.Object ?
                    new ConfigEntry(key,
                        ReadJsonObject(jToken.Value.Value<JObject>())) :
                    new ConfigEntry(key,
                        jToken.Value.Value<string>());

                configEntries.Add(configEntry);
            }

            return configEntries;
        }
    }
}
