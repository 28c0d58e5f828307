/*
 * Turns JSON template entries and stored config values into form controls. Callers classify each
 * template entry with IsInputType, IsComboboxType or IsGroupType, look up its stored value with
 * GetConfigEntry, and call the matching Build method with the whole entry list and the entry's
 * index. The list and index set the label size: CalculateSizeBasedOnSimilarNeighbors finds the
 * longest display name among entries of the same kind, so like controls share one size. Groups
 * always get Size.None.
 */
using System;
using System.Collections.Generic;

using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.Template;

using Type = WebAdmin.WebApi.Controllers.ConfigUi.Input.Type;

namespace WebAdmin.WebApi.Controllers.ConfigUi
{
    public static class ConvertInput
    {
        /// <summary>
        /// Null, or any text bool.TryParse rejects, reads as false. "True" and " true " read as
        /// true.
        /// </summary>
        public static bool ToBool(Input input)
        {
            if (input.Value == null)
                return false;

            bool boolValue;
            if (bool.TryParse(input.Value, out boolValue))
                return boolValue;

            return false;
        }
    }

    public static class ConfigUIBuilder
    {
        public static Input BuildInput(
            TemplateEntry templateEntry,
            string value,
            List<TemplateEntry> templateEntries,
            int currentIndex)
        {
            // InputTypeFromProfile throws for a type outside the five input kinds, so this
            // overload needs an entry with one of those types. The other overload lets the caller
            // set the kind directly.
            return BuildInput(templateEntry, value,
                templateEntries, currentIndex,
                InputTypeFromProfile(templateEntry.Type));
        }

        public static Input BuildInput(
            TemplateEntry templateEntry,
            string value,
            List<TemplateEntry> templateEntries,
            int currentIndex,
            Type inputType)
        {
            // currentIndex must be a valid index into templateEntries, because Calculate reads
            // that element first.
            ConfigUi.Texts.Size sizeInline =
                CalculateSizeBasedOnSimilarNeighbors.Calculate(
                        templateEntries, currentIndex);

            return new Input(
                templateEntry.Name,
                new ConfigUi.Texts(
                    templateEntry.DisplayName,
                    templateEntry.Description,
                    sizeInline),
                inputType,
                value);
        }

        public static Combobox BuildCombobox(
            TemplateEntry templateEntry,
            string value,
            List<TemplateEntry> templateEntries,
            int currentIndex)
        {
            // Options come from the entry's Items, so Items must be non-null, which IsComboboxType
            // ensures. Each item's DisplayName becomes a value and its Name a value name.
            return BuildCombobox(templateEntry, value,
                GetComboboxValues(templateEntry.Items),
                GetComboboxValueNames(templateEntry.Items),
                templateEntries, currentIndex);
        }

        public static Combobox BuildCombobox(
            TemplateEntry templateEntry,
            string value,
            string[] values,
            string[] valueNames,
            List<TemplateEntry> templateEntries,
            int currentIndex)
        {
            ConfigUi.Texts.Size sizeInline =
                CalculateSizeBasedOnSimilarNeighbors.Calculate(
                        templateEntries, currentIndex);

            // The stored value is matched against the option names, not the display names, to find
            // the selected index.
            return new Combobox(
                templateEntry.Name,
                new ConfigUi.Texts(
                    templateEntry.DisplayName,
                    templateEntry.Description,
                    sizeInline),
                values,
                valueNames,
                GetComboboxIndex(valueNames, value));
        }

        public static Group BuildGroup(
            TemplateEntry templateEntry,
            List<object> uiElements)
        {
            return new Group(
                templateEntry.Name,
                new ConfigUi.Texts(
                    templateEntry.DisplayName,
                    templateEntry.Description,
                    ConfigUi.Texts.Size.None),
                uiElements);
        }

        /// <summary>
        /// Returns the first entry whose Name equals name exactly (ordinal, case-sensitive).
        /// Returns null for a null list or when nothing matches.
        /// </summary>
        public static ConfigEntry GetConfigEntry(
            string name, List<ConfigEntry> entries)
        {
            if (entries == null)
                return null;

            foreach (ConfigEntry entry in entries)
            {
                if (entry.Name == name)
                    return entry;
            }

            return null;
        }

        public static bool IsInputType(TemplateEntry templateEntry)
        {
            // An entry with Items is never an input, even if its type is an input type. A "string"
            // entry with Items is a combobox instead.
            if (templateEntry.Items != null)
                return false;

            return templateEntry.Type == TYPE_INT ||
                templateEntry.Type == TYPE_STRING ||
                templateEntry.Type == TYPE_EMAIL ||
                templateEntry.Type == TYPE_PASSWORD ||
                templateEntry.Type == TYPE_BOOL;
        }

        public static bool IsComboboxType(TemplateEntry templateEntry)
        {
            if (templateEntry.Items == null)
                return false;

            return templateEntry.Type == TYPE_STRING;
        }

        public static bool IsGroupType(TemplateEntry templateEntry)
        {
            // Matches "group" whether or not Items is set.
            return templateEntry.Type == TYPE_GROUP;
        }

        /// <summary>
        /// Returns the index of the first name equal to entryValue, or 0 when none matches, so a
        /// missing or null value selects the first option. Example: names ["a","b"] with value "b"
        /// give 1, and value "z" gives 0.
        /// </summary>
        static int GetComboboxIndex(string[] valueName, string entryValue)
        {
            for (int i = 0; i < valueName.Length; i++)
            {
                if (valueName[i] == entryValue)
                    return i;
            }

            return 0;
        }

        static string[] GetComboboxValues(List<TemplateEntry> entries)
        {
            string[] names = new string[entries.Count];

            for (int i = 0; i < entries.Count; i++)
                names[i] = entries[i].DisplayName;

            return names;
        }

        static string[] GetComboboxValueNames(List<TemplateEntry> entries)
        {
            string[] names = new string[entries.Count];

            for (int i = 0; i < entries.Count; i++)
                names[i] = entries[i].Name;

            return names;
        }

        static Type InputTypeFromProfile(string type)
        {
            switch (type)
            {
                case TYPE_BOOL: return Type.Bool;
                case TYPE_INT: return Type.Int;
                case TYPE_STRING: return Type.String;
                case TYPE_EMAIL: return Type.Email;
                case TYPE_PASSWORD: return Type.Password;
            }

            // Thrown for types the input check rejects, such as "group".
            throw new Exception("Not supported type for input: " + type);
        }

        public static class CalculateSizeBasedOnSimilarNeighbors
        {
            enum GroupingType
            {
                Text,
                Bool,
                Group,
                Combobox
            };

            /// <summary>
            /// Returns None for groups. For other entries the two loops together visit every index
            /// once, forward from currentIndex and then backward, so the whole list counts, not
            /// just nearby entries. Example: text entries whose display names have 8 and 12
            /// characters give 12, which is Medium, for both.
            /// </summary>
            public static ConfigUi.Texts.Size Calculate(
                List<TemplateEntry> templateEntries, int currentIndex)
            {
                GroupingType myType = GetGroupingType(templateEntries[currentIndex]);

                if (myType == GroupingType.Group)
                    return ConfigUi.Texts.Size.None;

                int longestStringLength = 0;

                for (int i = currentIndex; i < templateEntries.Count; i++)
                {
                    longestStringLength = GetMaxLengthOfSameType(
                        templateEntries[i], myType, longestStringLength);
                }

                for (int i = currentIndex-1; i >= 0; i--)
                {
                    longestStringLength = GetMaxLengthOfSameType(
                        templateEntries[i], myType, longestStringLength);
                }

                return GetTextSize(longestStringLength);
            }

            /// <summary>
            /// Keeps a running maximum. Entries of another kind, and empty or null display names,
            /// leave maxLength unchanged; if nothing qualifies the result stays 0, which maps to
            /// Small.
            /// </summary>
            static int GetMaxLengthOfSameType(
                TemplateEntry configEntry,
                GroupingType targetType,
                int maxLength)
            {
                GroupingType myType = GetGroupingType(configEntry);

                if (myType != targetType)
                    return maxLength;

                string DisplayName = configEntry.DisplayName;
                if (string.IsNullOrEmpty(DisplayName))
                    return maxLength;

                if (DisplayName.Length <= maxLength)
                    return maxLength;

                return DisplayName.Length;
            }

            static GroupingType GetGroupingType(TemplateEntry configEntry)
            {
                // Any non-group entry with Items counts as a combobox before its type is checked.
                // Unknown types fall back to Text.
                if (configEntry.Type != TYPE_GROUP && configEntry.Items != null)
                    return GroupingType.Combobox;

                switch (configEntry.Type)
                {
                    case TYPE_INT:
                    case TYPE_STRING:
                    case TYPE_EMAIL:
                    case TYPE_PASSWORD:
                        return GroupingType.Text;

                    case TYPE_BOOL:
                        return GroupingType.Bool;

                    case TYPE_GROUP:
                        return GroupingType.Group;
                }

                return GroupingType.Text;
            }
        }

        /// <summary>
        /// The limits are exclusive: lengths 0 to 9 are Small, 10 to 44 are Medium, and 45 and
        /// above are Big.
        /// </summary>
        static ConfigUi.Texts.Size GetTextSize(int length)
        {
            if (length < SMALL_TEXT_MAX_LEN)
                return ConfigUi.Texts.Size.Small;

            if (length < MEDIUM_TEXT_MAX_LEN)
                return ConfigUi.Texts.Size.Medium;

            return ConfigUi.Texts.Size.Big;
        }

        const int SMALL_TEXT_MAX_LEN = 10;
        const int MEDIUM_TEXT_MAX_LEN = 45;

        const string TYPE_INT = "int";
        const string TYPE_STRING = "string";
        const string TYPE_EMAIL = "email";
        const string TYPE_PASSWORD = "password";
        const string TYPE_BOOL = "bool";
        const string TYPE_GROUP = "group";
    }
}
