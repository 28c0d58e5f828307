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

        // "column:value" words filter each column by its value; any other text filters every column.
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
            foreach (KeyValuePair<string, string> parameter in GetParameters())
            {
                if (!string.Equals(parameter.Key, columnName, StringComparison.OrdinalIgnoreCase))
                    continue;

                if (text == null ||
                    text.IndexOf(parameter.Value, StringComparison.OrdinalIgnoreCase) < 0)
                    return false;
            }

            return true;
        }

        List<KeyValuePair<string, string>> GetParameters()
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

            foreach (string word in mText.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = word.IndexOf(':');
                if (separator > 0 && separator < word.Length - 1)
                    result.Add(new KeyValuePair<string, string>(
                        word.Substring(0, separator), word.Substring(separator + 1)));
            }

            return result;
        }

        readonly string mText;
    }
}
