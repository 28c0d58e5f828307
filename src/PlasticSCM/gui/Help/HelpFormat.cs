/*
 * Marks a span of clean text, by start Position and Length, with one text style.
 */
namespace PlasticGui.Help
{
    public class HelpFormat
    {
        public enum FormatType
        {
            Title,
            Bold,
            Underline,
            Code,
            Italic
        }

        public int Position;
        public int Length;
        public FormatType Type;
    }
}
