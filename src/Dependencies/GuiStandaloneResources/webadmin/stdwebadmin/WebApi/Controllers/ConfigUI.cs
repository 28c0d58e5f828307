/*
 * Plain data classes describing the controls of a configuration form: label texts with a size
 * hint, single-value inputs, comboboxes and nested groups. Only Input.Value and
 * Combobox.SelectedIndex can change after construction.
 */
namespace WebAdmin.WebApi.Controllers.ConfigUi
{
    public class Texts
    {
        /// <summary>
        /// Size hint for the label. ConfigUIBuilder picks it from the longest display name among
        /// entries of the same kind, and uses None for groups.
        /// </summary>
        public enum Size
        {
            Small,
            Medium,
            Big,
            None,
        };

        public readonly string DisplayName;
        public readonly string Description;
        public readonly Size NameSize = Size.None;

        public Texts(string displayName, string description, Size size)
        {
            DisplayName = displayName;
            Description = description;
            NameSize = size;
        }
    }

    public class Input
    {
        public enum Type
        {
            Bool,
            Int,
            String,
            Password,
            Email,
        };

        public readonly string Name;
        public readonly Texts Texts;
        public readonly Type InputType;

        public string Value;

        public Input(string name, Texts texts, Type inputType, string value)
        {
            Name = name;
            Texts = texts;
            InputType = inputType;
            Value = value;
        }
    }

    public class Combobox
    {
        public readonly string Name;
        public readonly Texts Texts;
        /// <summary>
        /// Parallel arrays. As ConfigUIBuilder builds them, Values holds the options' display names
        /// and ValueNames holds their names; SelectedIndex points into both.
        /// </summary>
        public readonly string[] Values;
        public readonly string[] ValueNames;

        public int SelectedIndex;

        public Combobox(
            string name,
            Texts texts,
            string[] values,
            string[] valueNames,
            int selectedIndex)
        {
            Name = name;
            Texts = texts;
            Values = values;
            ValueNames = valueNames;
            SelectedIndex = selectedIndex;
        }
    }

    public class Group
    {
        public readonly string Name;
        public readonly Texts Texts;
        /// <summary>
        /// Holds Input, Combobox and nested Group objects, which ConfigUIResult tells apart with
        /// type checks.
        /// </summary>
        public readonly System.Collections.Generic.List<object> UIElements;

        public Group(string name, Texts texts, System.Collections.Generic.List<object> uiElements)
        {
            Name = name;
            Texts = texts;
            UIElements = uiElements;
        }
    }
}
