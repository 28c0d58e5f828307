/*
 * String helpers. The contains check returns false for a null source and compares
 * case-insensitively under invariant culture rules. GetLastPartFromSeparator returns the text
 * after the last separator, or the whole string when there is no separator or it is the last
 * character: "a/b/c" gives "c", and "abc/" gives "abc/".
 */
using System;

namespace System
{
    public static class StringExtensions
    {
        public static bool ContainsInvariantCultureIgnoreCase(
            this string sourceString, string toCheck)
        {
            return
                sourceString != null ?
                    sourceString.IndexOf(toCheck, StringComparison.InvariantCultureIgnoreCase) >= 0
                : false;
        }

        public static string PrependWhitespace(this string sourceString)
        {
            return sourceString.Insert(0, new string(' ', 1));
        }
        
        public static string AppendWhitespace(this string sourceString)
        {
            return sourceString.Insert(sourceString.Length, new string(' ', 1));
        }
        
        public static string GetLastPartFromSeparator(this string sourceString, char separator)
        {
            int separatorPos = sourceString.LastIndexOf(separator);

            if (separatorPos == -1 || separatorPos == sourceString.Length - 1)
                return sourceString;
                
            return sourceString.Substring(separatorPos + 1);
        }
    }
}
