/*
 * Reports a text's line ending from its first line break. It gives \r\n only when \r is directly
 * followed by \n, otherwise the lone \n or \r it found, and Environment.NewLine when there is no
 * break. Example: a\rb\r\n gives \r.
 */
using System;

namespace Codice.CM.SemanticMerge
{
    class EndOfLineFinder
    {
        const string EOL_RN = "\r\n";
        const char EOL_R = '\r';
        const char EOL_N = '\n';

        internal static string GetEndOfLineFromContent(string text)
        {
            return GetFirstEndOfLine(text) ?? Environment.NewLine;
        }

        static string GetFirstEndOfLine(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if (c == EOL_N)
                    return EOL_N.ToString();

                if (c != EOL_R)
                    continue;

                if (i + 1 < text.Length && text[i + 1] == EOL_N)
                    return EOL_RN;

                return EOL_R.ToString();
            }

            return null;
        }
    }
}
