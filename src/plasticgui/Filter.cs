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

        readonly string mText;
    }
}
