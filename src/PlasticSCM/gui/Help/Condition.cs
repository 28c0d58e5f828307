/*
 * Key and value pair with readonly fields; GuiHelp copies a list of these into its lookup
 * dictionary.
 */
namespace PlasticGui.Help
{
    public class Condition
    {
        public readonly string Key;
        public readonly object Value;

        public Condition(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
