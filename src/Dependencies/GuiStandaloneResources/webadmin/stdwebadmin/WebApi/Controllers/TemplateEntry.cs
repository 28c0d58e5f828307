/*
 * Deserialization target for one entry of a JSON template. Name, displayName and type may be
 * absent but may not be explicit nulls; description and items are optional. In ConfigUIBuilder,
 * the type text and whether items is set decide if the entry becomes an input, a combobox or a
 * group, and items then holds the options or the child entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WebAdmin.WebApi.Controllers.Template
{
    public class TemplateEntry
    {
        /*
         * This class represents a config item read from a json template file.
        */
        public TemplateEntry()
        {
        }

        public TemplateEntry(
            string name,
            string displayName,
            string type,
            string description,
            List<TemplateEntry> items)
        {
            Name = name;
            DisplayName = displayName;
            Type = type;
            Description = description;
            Items = items;
        }

        [JsonProperty("name", Required = Required.DisallowNull)]
        public string Name { get; set; }

        [JsonProperty("displayName", Required = Required.DisallowNull)]
        public string DisplayName { get; set; }

        [JsonProperty("type", Required = Required.DisallowNull)]
        public string Type { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("items")]
        public List<TemplateEntry> Items { get; set; }
    }
}
