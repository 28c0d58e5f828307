/*
 * Marks a span of clean text with a link string such as "help:key".
 */
namespace PlasticGui.Help
{
    public class HelpLink
    {
        public enum LinkType
        {
            Action,
            Help,
            Link
        }

        public int Position;
        public int Length;
        public string Link;
    }
}
