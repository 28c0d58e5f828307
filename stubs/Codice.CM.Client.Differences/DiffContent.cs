// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a text split in lines.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences
{
    public class DiffContent
    {
        public readonly string Text;
        public readonly List<string> Lines;

        DiffContent(string text)
        {
            Text = text ?? string.Empty;
            Lines = SplitLines(Text);
        }

        public static DiffContent Build(string text)
        {
            return new DiffContent(text);
        }

        // Lines keep their terminators, so that joining them gives back the text.
        internal static List<string> SplitLines(string text)
        {
            List<string> result = new List<string>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                else if (text[i] != '\n' && text[i] != '\r')
                    continue;

                result.Add(text.Substring(start, i + 1 - start));
                start = i + 1;
            }
            if (start < text.Length)
                result.Add(text.Substring(start));
            return result;
        }
    }
}
