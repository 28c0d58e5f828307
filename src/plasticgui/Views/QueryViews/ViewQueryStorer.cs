/*
 * Keeps, for each workspace, a default query and a history of entered queries for each view type,
 * and persists them through a serializer. One shared instance is created on the first Get call.
 * Every Get call replaces the static current workspace, so later instance calls read and write the
 * table keyed by that workspace's Id. Each inner table maps a view type to its QuerySet. Each
 * mutating call saves the whole outer table unless the current workspace is temporary, and fixed
 * base queries are the fallback when no default is stored.
 */
using System;
using System.Collections;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public class ViewQueryStorer
    {
        /// <summary>
        /// mWkInfo is assigned before the instance is created because the constructor reads it
        /// through GetWorkspacesForCurrentSession.
        /// </summary>
        public static ViewQueryStorer Get(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;

            if (mInstance == null)
            {
                mInstance = new ViewQueryStorer();
            }

            return mInstance;
        }

        public static void ResetForTesting()
        {
            mInstance = null;
        }


        public void AddQuery(ViewType type, string query)
        {
            string strippedQuery = query.Trim();
            QuerySet querySet = GetWorkspaceTable()[type] as QuerySet;

            if (querySet == null)
            {
                // A new set starts with the base query as its default, whereas SetDefaultQuery
                // leaves the default as the caller's value.
                querySet = new QuerySet();
                querySet.DefaultQuery = GetBaseQuery(type);
                GetWorkspaceTable().Add(type, querySet);
            }

            querySet.AddQuery(strippedQuery);

            SaveWorkspacesTable(mSerializer, mWorkspacesTable, mWkInfo);
        }

        public string Reset(ViewType type)
        {
            InitBaseQueries();

            QuerySet querySet = GetWorkspaceTable()[type] as QuerySet;

            // With no stored set, the base query is returned and nothing is created or saved.
            if (querySet == null)
            {
                return GetBaseQuery(type);
            }

            querySet.DefaultQuery = GetBaseQuery(type);

            SaveWorkspacesTable(mSerializer, mWorkspacesTable, mWkInfo);

            return querySet.DefaultQuery;
        }

        public string GetDefaultQuery(ViewType type)
        {
            QuerySet querySet = GetWorkspaceTable()[type] as QuerySet;

            // A stored empty default also falls back, so after SetDefaultQuery(type, "") this
            // returns the base query.
            if (querySet == null || String.IsNullOrEmpty(querySet.DefaultQuery))
            {
                return GetBaseQuery(type);
            }

            return querySet.DefaultQuery;
        }

        public string GetBaseQuery(ViewType type)
        {
            // A view type with no base entry makes the Hashtable indexer return null, which
            // becomes an empty string.
            string query = mBaseQueries[type] as string;

            if (query != null)
                return query;

            return string.Empty;
        }

        public void SetDefaultQuery(ViewType type, string query)
        {
            QuerySet querySet = GetWorkspaceTable()[type] as QuerySet;

            if (querySet == null)
            {
                querySet = new QuerySet();
                GetWorkspaceTable().Add(type, querySet);
            }

            querySet.DefaultQuery = query;

            SaveWorkspacesTable(mSerializer, mWorkspacesTable, mWkInfo);
        }

        public void ClearHistory(ViewType type)
        {
            QuerySet querySet = GetWorkspaceTable()[type] as QuerySet;

            if (querySet == null)
            {
                return;
            }            
            querySet.ResetQueryList();
            SaveWorkspacesTable(mSerializer, mWorkspacesTable, mWkInfo);
        }

        public string[] GetQueriesOrderedByDate(ViewType type)
        {
            QuerySet querySet = GetWorkspaceTable()[type] as QuerySet;

            if (querySet == null)
            {
                return new string[0];
            }

            // The default comes first, then QueryList is read from its last index to its first,
            // and repeats are skipped. For example, with default "find branch" and list
            // ["a","b","a"], the result is ["find branch","a","b"]. A history entry equal to the
            // default is also dropped.
            ArrayList queries = new ArrayList();
            queries.Add(querySet.DefaultQuery);
            for (int idx = querySet.QueryList.Count - 1; idx >= 0; idx--)
            {
                string currentQuery = querySet.QueryList[idx];
                if (queries.Contains(currentQuery))
                    continue;

                queries.Add(currentQuery);
            }

            return (string[])queries.ToArray(typeof(string));
        }

        Hashtable InitBaseQueries()
        {
            Hashtable baseQueries = new Hashtable();

            baseQueries.Add(ViewType.BranchesView, "find branch");
            baseQueries.Add(ViewType.ChangesetsView, "find changeset");
            baseQueries.Add(ViewType.LabelsView, "find label");
            baseQueries.Add(ViewType.ShelvesView, "find shelves");
            baseQueries.Add(ViewType.UndeleteView,
                QueryConstants.GetRemovedQuery());
            baseQueries.Add(ViewType.AttributesView, "find attributetype");
            baseQueries.Add(ViewType.MergeRequestsView, "find reviews");

            return baseQueries;
        }

        Hashtable GetWorkspaceTable()
        {
            // An unseen workspace gets an empty table here, which is saved only when a later
            // mutating call saves.
            if(!mWorkspacesTable.ContainsKey(mWkInfo.Id))
                mWorkspacesTable.Add(mWkInfo.Id, new Hashtable());

            return mWorkspacesTable[mWkInfo.Id] as Hashtable;
        }

        IList GetWorkspacesForCurrentSession()
        {
            IList workspaces = new ArrayList();
            workspaces.Add(mWkInfo);
            return workspaces;
        }

        ViewQueryStorer()
        {
            mSerializer = new ViewStoredQuerySetSerializer();

            // If the serializer is not in per-workspace mode, it is switched using a one-item list
            // holding the current workspace, and this happens before Load.
            if (!mSerializer.IsPreferencesByWorkspace())
            {
                mSerializer.SetPreferencesByWorkspace(GetWorkspacesForCurrentSession());
            }

            mWorkspacesTable = mSerializer.Load();
            mBaseQueries = InitBaseQueries();
        }

        static void SaveWorkspacesTable(
            ViewStoredQuerySetSerializer serializer,
            Hashtable table,
            WorkspaceInfo wkInfo)
        {
            // Changes for temporary workspaces stay in memory only.
            if (wkInfo.IsTemporary)
                return;

            serializer.Save(table);
        }

        /// <summary>
        /// Both fields are static and shared, so all callers see the workspace from the latest Get.
        /// </summary>
        static ViewQueryStorer mInstance;
        static WorkspaceInfo mWkInfo;

        ViewStoredQuerySetSerializer mSerializer;
        Hashtable mBaseQueries;

        Hashtable mWorkspacesTable;
    }
}
