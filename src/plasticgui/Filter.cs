/*
 * Matches rows against a trimmed filter text. An empty text matches everything; otherwise a row
 * matches when any listed column contains the text, ignoring case, and a null column text never
 * matches. The same text can also be read as semicolon-separated name:value parameters, each
 * checked only against its own column.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui
{
    public class Filter
    {
        public interface IFilterableRow
        {
            string GetColumnText(string columnName);
        }

        public bool IsEmpty { get { return string.IsNullOrEmpty(mText); } }

        public string FilterString { get { return mText; } }

        /// <summary>
        /// True when no part has a name before a colon, as with "abc" or ":x".
        /// </summary>
        public bool IsNonParameterizedFilter { get { return GetParameters().Count == 0; } }

        public Filter(string text)
        {
            mText = text == null ? string.Empty : text.Trim();
        }

        public bool IsMatch(IFilterableRow row, IList<string> columnNames)
        {
            if (IsEmpty)
                return true;

            foreach (string columnName in columnNames)
            {
                if (MatchFull(row.GetColumnText(columnName)))
                    return true;
            }

            return false;
        }

        public bool MatchFull(string text)
        {
            if (IsEmpty)
                return true;

            return text != null &&
                text.IndexOf(mText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool MatchParameter(string text, string columnName)
        {
            string value;
            // A column without a parameter sets no limit, so it matches; an empty value such as
            // "user:" matches any non-null text.
            if (!GetParameters().TryGetValue(columnName, out value))
                return true;

            return text != null &&
                text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        Dictionary<string, string> GetParameters()
        {
            Dictionary<string, string> result =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (string part in mText.Split(';'))
            {
                int separator = part.IndexOf(':');
                // Parts with no colon, or with an empty name before it, are skipped; a repeated
                // name keeps its last value, and names ignore case. For example, "user: ann;
                // type:txt" gives user=ann and type=txt.
                if (separator <= 0)
                    continue;

                result[part.Substring(0, separator).Trim()] = part.Substring(separator + 1).Trim();
            }

            return result;
        }

        readonly string mText;
    }
}
