/*
 * Keeps a default query plus an ordered list of distinct queries. AddQuery ignores a query already
 * in the list, and QueryList returns the live list rather than a copy.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public class QuerySet
    {
        public string DefaultQuery
        {
            get { return mDefaultQuery; }
            set { mDefaultQuery = value; }
        }

        public void AddQuery(string query)
        {
            if (!mQueryList.Contains(query))
            {
                mQueryList.Add(query);
            }
        }

        public List<string> QueryList
        {
            get { return mQueryList; }
        }

        public void ResetQueryList()
        {
            mQueryList.Clear();
        }

        string mDefaultQuery;

        List<string> mQueryList = new List<string>();
    }
}
