/*
 * Converts form controls back into result objects, then into ConfigEntry lists for saving.
 * BuildInputResult and BuildComboboxResult read a control's current value; for a combobox, the
 * selected index picks an option value, which ComboboxResult maps back to the option name stored
 * in config. ConfigBuilder walks a result list, turning inputs and comboboxes into leaf entries
 * and groups into nested entries by recursion. Objects of any other type are skipped.
 */
using System;
using System.Collections.Generic;

using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.Template;

using ConfigUiInput = WebAdmin.WebApi.Controllers.ConfigUi.Input;
using ConfigUiInputType = WebAdmin.WebApi.Controllers.ConfigUi.Input.Type;

namespace WebAdmin.WebApi.Controllers.ConfigUi
{
    public class InputResult
    {
        public readonly string Name;
        public readonly ConfigUiInputType InputType;

        string mValue;
        public string Value { get { return mValue; } }

        public InputResult(string name, ConfigUiInputType inputType)
        {
            Name = name;
            InputType = inputType;
        }

        public void SetResult(string result)
        {
            mValue = result;
        }
    }

    public class ComboboxResult
    {
        public readonly string Name;

        readonly string[] mOptionsNames;
        readonly string[] mOptionsValues;

        string mSelectedName;
        public string SelectedName { get { return mSelectedName; } }

        public ComboboxResult(string name, string[] optionNames, string[] optionValues)
        {
            Name = name;
            mOptionsNames = optionNames;
            mOptionsValues = optionValues;
        }

        /// <summary>
        /// Finds the first option value equal to result and stores the name at the same index.
        /// Example: values ["Low","High"] with names ["l","h"]: SetResult("High") selects "h". With
        /// duplicate values the first match wins. No match throws and leaves the previous selection
        /// in place.
        /// </summary>
        public void SetResult(string result)
        {
            for (int i = 0; i < mOptionsValues.Length; ++i)
            {
                if (mOptionsValues[i] != result)
                    continue;

                mSelectedName = mOptionsNames[i];
                return;
            }

            throw new Exception("The result is not among the options");
        }
    }

    public class GroupResult
    {
        public readonly string Name;
        public readonly List<object> Items;

        public GroupResult(string name, List<object> items)
        {
            Name = name;
            Items = items;
        }
    }

    public static class ConfigUIResult
    {
        public static InputResult BuildInputResult(object uiTemplateEntry)
        {
            // The cast throws InvalidCastException for anything but an Input, so call IsInput
            // first.
            ConfigUi.Input input = (ConfigUi.Input)uiTemplateEntry;

            InputResult result = new InputResult(input.Name, input.InputType);

            result.SetResult(input.Value);

            return result;
        }

        public static ComboboxResult BuildComboboxResult(object uiTemplateEntry)
        {
            ConfigUi.Combobox combobox = (ConfigUi.Combobox)uiTemplateEntry;
            // The constructor takes names first, so ValueNames become the option names and Values
            // become the option values.
            ComboboxResult result = new ComboboxResult(combobox.Name,
                combobox.ValueNames, combobox.Values);

            // An out-of-range index, as with an empty option list, leaves SelectedName null, which
            // ConfigBuilder saves as a null value.
            if (combobox.SelectedIndex >= 0 &&
                combobox.SelectedIndex < combobox.Values.Length)
            {
                result.SetResult(combobox.Values[combobox.SelectedIndex]);
            }

            return result;
        }

        public static GroupResult BuildGroupResult(string name, List<object> items)
        {
            return new GroupResult(name, items);
        }

        public static bool IsInput(object uiTemplateEntry)
        {
            return uiTemplateEntry is ConfigUi.Input;
        }

        public static bool IsCombobox(object uiTemplateEntry)
        {
            return uiTemplateEntry is ConfigUi.Combobox;
        }

        public static bool IsGroup(object uiTemplateEntry)
        {
            return uiTemplateEntry is ConfigUi.Group;
        }
    }

    public static class ConfigBuilder
    {
        public static List<ConfigEntry> BuildFromUIResult(List<object> uiResult)
        {
            // The capacity is only a size hint; skipped objects leave the list shorter.
            List<ConfigEntry> configEntries = new List<ConfigEntry>(uiResult.Count);
            foreach (object uiResultEntry in uiResult)
            {
                if (uiResultEntry is InputResult)
                {
                    InputResult inputResult = (InputResult)uiResultEntry;
                    configEntries.Add(new ConfigEntry(inputResult.Name, inputResult.Value));

                    continue;
                }

                if (uiResultEntry is ComboboxResult)
                {
                    ComboboxResult comboboxResult = (ComboboxResult)uiResultEntry;
                    configEntries.Add(
                        new ConfigEntry(comboboxResult.Name, comboboxResult.SelectedName));

                    continue;
                }

                if (uiResultEntry is GroupResult)
                {
                    GroupResult groupResult = (GroupResult)uiResultEntry;
                    // Items must be non-null because the recursive call enumerates it. An empty
                    // list yields a group entry with no children.
                    configEntries.Add(new ConfigEntry(groupResult.Name,
                        BuildFromUIResult(groupResult.Items)));

                    continue;
                }
            }

            return configEntries;
        }
    }
}
