// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the lines of a text and their terminators ("\r\n", "\n" or "\r").
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    /// <summary>
    /// A "\r\n" pair ends one line, a last line with no terminator is still added, and empty text
    /// gives no lines.
    /// </summary>
    public static class LineRangeFinder
    {
        public static List<LineRange> Find(string text)
        {
            List<LineRange> result = new List<LineRange>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\r' && text[i] != '\n')
                    continue;

                int end = i;
                if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;

                result.Add(new LineRange { StartOffset = start, EndOffset = end, EndOffsetIncludingLineTerminator = i + 1 });
                start = i + 1;
            }
            if (start < text.Length)
                result.Add(new LineRange { StartOffset = start, EndOffset = text.Length, EndOffsetIncludingLineTerminator = text.Length });
            return result;
        }

        public static bool IsLineTerminator(string text)
        {
            return text == "\r\n" || text == "\n" || text == "\r";
        }
    }
}
