/*
 * Turns a template description plus stored config values into a tree of UI element objects, one
 * per template entry, in template order. Each entry is matched to its config entry by name. Inputs
 * and comboboxes receive the current value along with the full entry list and their index. Groups
 * recurse into their own template items.
 */
using System;
using System.Collections.Generic;

using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.ConfigUi;
using WebAdmin.WebApi.Controllers.Template;

namespace PlasticGui.Profile
{
    public static class ProfileUIBuilder
    {
        public static List<object> BuildProfileUI(
            List<TemplateEntry> templateEntries, List<ConfigEntry> profileEntries)
        {
            List<object> result = new List<object>();

            for (int i = 0; i < templateEntries.Count; i++)
            {
                TemplateEntry templateEntry = templateEntries[i];
                ConfigEntry configEntry =
                   ConfigUIBuilder.GetConfigEntry(templateEntry.Name, profileEntries);

                object uiEntry = BuildUIEntry(templateEntry, configEntry, templateEntries, i);
                result.Add(uiEntry);
            }
            return result;
        }

        static object BuildUIEntry(
            TemplateEntry templateEntry,
            ConfigEntry configEntry,
            List<TemplateEntry> templateEntries,
            int currentIndex)
        {
            // A template entry with no stored config entry gets an empty value.
            string value = configEntry != null ? configEntry.Value : string.Empty;

            if (ConfigUIBuilder.IsInputType(templateEntry))
                return ConfigUIBuilder.BuildInput(
                    templateEntry, value, templateEntries, currentIndex);

            if (ConfigUIBuilder.IsComboboxType(templateEntry))
                return ConfigUIBuilder.BuildCombobox(
                    templateEntry, value, templateEntries, currentIndex);

            // Without a config entry, the group's children are built from a null config list.
            List<ConfigEntry> configEntryItems = configEntry == null ?
                null : configEntry.Items;

            if (ConfigUIBuilder.IsGroupType(templateEntry))
                return ConfigUIBuilder.BuildGroup(
                    templateEntry,
                    BuildProfileUI(templateEntry.Items, configEntryItems));

            // Any template type that is not an input, combobox or group stops the whole build with
            // an exception.
            throw new Exception("Not supported type: " + templateEntry.Type);
        }
    }
}
