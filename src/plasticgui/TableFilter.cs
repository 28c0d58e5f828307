/*
 * Filters rows of any type by text across named columns. Each row is wrapped in a Row adapter
 * whose column text comes from the supplied callback, and a Filter parsed once per call tests it
 * against the column names.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui
{
    public class TableFilter<T>
    {
        public TableFilter(List<string> columnNames, Func<string, T, string> getColumnText)
        {
            mColumnNames = columnNames;
            mGetColumnText = getColumnText;
        }

        public IEnumerable<T> Filter(string filterText, IEnumerable<T> rows)
        {
            // Parsed once per Filter call and reused for every row.
            Filter filter = new Filter(filterText);

            // Iterator: rows are read and tested only while the caller enumerates, so nothing runs
            // if the result is never enumerated.
            foreach (T row in rows)
            {
                if (filter.IsMatch(new Row(row, mGetColumnText), mColumnNames))
                    yield return row;
            }
        }

        /// <summary>
        /// Adapts one row to the filter's row interface by forwarding each requested column name
        /// with the row to the callback.
        /// </summary>
        class Row : PlasticGui.Filter.IFilterableRow
        {
            internal Row(T row, Func<string, T, string> getColumnText)
            {
                mRow = row;
                mGetColumnText = getColumnText;
            }

            public string GetColumnText(string columnName)
            {
                return mGetColumnText(columnName, mRow);
            }

            readonly T mRow;
            readonly Func<string, T, string> mGetColumnText;
        }

        readonly List<string> mColumnNames;
        readonly Func<string, T, string> mGetColumnText;
    }
}
