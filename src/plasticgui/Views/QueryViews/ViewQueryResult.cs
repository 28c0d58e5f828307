/*
 * Holds the rows of a repository query for a view and supports filtering, sorting and row lookups.
 * With one repository the rows are plain RepObjectInfo objects and mRepSpec holds their
 * repository. With several, each row is an ExtendedRepObjectInfo that pairs the object with its
 * repository, and mRepSpec stays null; this is how AreExtendedRepObjectInfos tells the two modes
 * apart. ApplyFilter builds a separate filtered list from the full list. Every read, row lookup
 * and Sort works on that filtered list while it exists and on the full list otherwise, so row
 * numbers refer to the current list.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.QueryViews.Attributes;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.Changesets;
using PlasticGui.WorkspaceWindow.QueryViews.Labels;
using PlasticGui.WorkspaceWindow.QueryViews.MergeRequests;
using PlasticGui.WorkspaceWindow.QueryViews.Shelves;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public class ViewQueryResult
    {
        public class ExtendedRepObjectInfo
        {
            public RepositorySpec RepSpec { get { return mRepSpec; } }
            public RepObjectInfo RepObjectInfo { get { return mRepObjectInfo; } }

            internal ExtendedRepObjectInfo(RepositorySpec repSpec, RepObjectInfo repObjectInfo)
            {
                mRepSpec = repSpec;
                mRepObjectInfo = repObjectInfo;
            }

            RepositorySpec mRepSpec;
            RepObjectInfo mRepObjectInfo;
        }

        /// <summary>
        /// Sorts wrapped rows. The repository column compares the two repositories with
        /// RepositoryComparer; every other key unwraps both rows and passes them to the per-type
        /// comparer given at construction.
        /// </summary>
        internal class ExtendedRepObjectInfoComparer : IComparer<object>
        {
            internal ExtendedRepObjectInfoComparer(string key, IComparer<object> comparer)
            {
                mKey = key;
                mRepObjectInfoComparer = comparer;
            }

            public int Compare(
                object repx,
                object repy)
            {
                ExtendedRepObjectInfo reox = (ExtendedRepObjectInfo)repx;
                ExtendedRepObjectInfo reoy = (ExtendedRepObjectInfo)repy;

                // Two null rows compare equal; a single null row gives 1 whichever side it is on.
                if (reox == null && reoy == null)
                    return 0;

                if (reox == null || reoy == null)
                    return 1;

                if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
                {
                    return mRepositoryComparer.Compare(
                        reox.RepSpec, reoy.RepSpec);
                }

                return mRepObjectInfoComparer.Compare(
                    reox.RepObjectInfo, reoy.RepObjectInfo);
            }

            string mKey;
            IComparer<object> mRepObjectInfoComparer;
            IComparer<RepositorySpec> mRepositoryComparer = new RepositoryComparer();
        }

        /// <summary>
        /// Results from more than one repository are wrapped. Otherwise the first repository's spec
        /// is kept and the rows stay plain, so RepInfos must hold at least one entry. Result[i] is
        /// read as the objects of RepInfos[i].
        /// </summary>
        public ViewQueryResult(QueryResult queryResult)
        {
            mObjectType = queryResult.ObjectType;

            if (queryResult.RepInfos.Length > 1)
            {
                mQueryResultObjects = BuildExtendedRepObjectInfos(queryResult);
            }
            else
            {
                mRepSpec = queryResult.RepInfos[0].GetRepSpec();
                mQueryResultObjects = BuildRepObjectInfos(queryResult);
            }
        }

        /// <summary>
        /// The cast requires queryResultObjects to be a List&lt;object&gt;, and that same list is
        /// kept without copying, so a later Sort reorders the caller's list. A null repositorySpec
        /// puts the result in wrapped mode, so the objects must then be ExtendedRepObjectInfo.
        /// </summary>
        public ViewQueryResult(EnumQueryObjectType objectType,
            IList<object> queryResultObjects, RepositorySpec repositorySpec)
        {
            mObjectType = objectType;
            mQueryResultObjects = (List<object>)queryResultObjects;
            mRepSpec = repositorySpec;
        }

        public int Count()
        {
            return GetCurrentResultObjects().Count;
        }

        public List<object> GetObjects()
        {
            return GetCurrentResultObjects();
        }

        /// <summary>
        /// Unwraps according to the mode, not by a type test, so the argument must match the mode
        /// set at construction.
        /// </summary>
        public RepObjectInfo GetRepObjectInfo(object objectInfo)
        {
            if (AreExtendedRepObjectInfos())
                return ((ExtendedRepObjectInfo)objectInfo).RepObjectInfo;

            return (RepObjectInfo)objectInfo;
        }

        /// <summary>
        /// In single-repository mode all rows share mRepSpec, so the argument is not inspected.
        /// </summary>
        public RepositorySpec GetRepositorySpec(object objectInfo)
        {
            if (AreExtendedRepObjectInfos())
                return ((ExtendedRepObjectInfo)objectInfo).RepSpec;

            return mRepSpec;
        }

        /// <summary>
        /// A row at or past the end of the current list gives null instead of an index error.
        /// </summary>
        public RepObjectInfo GetRepObjectInfo(int row)
        {
            if (GetCurrentResultObjects().Count <= row)
                return null;

            return GetRepObjectInfo(
                GetCurrentResultObjects()[row]);
        }

        public RepositorySpec GetRepositorySpec(int row)
        {
            if (GetCurrentResultObjects().Count <= row)
                return null;

            return GetRepositorySpec(
                GetCurrentResultObjects()[row]);
        }

        /// <summary>
        /// Plain rows are found by IndexOf, which relies on Equals. Wrapped rows need Equals and
        /// also matching GUIDs, and the first such row wins. -1 means the object is not in the
        /// current, possibly filtered, list.
        /// </summary>
        public int GetRow(RepObjectInfo objectInfo)
        {
            if (!AreExtendedRepObjectInfos())
                return GetCurrentResultObjects().IndexOf(objectInfo);

            foreach (object queryObject in GetCurrentResultObjects())
            {
                ExtendedRepObjectInfo currentExtendedRepObjectInfo =
                               queryObject as ExtendedRepObjectInfo;

                if (!currentExtendedRepObjectInfo.RepObjectInfo.Equals(objectInfo))
                    continue;

                if (!currentExtendedRepObjectInfo.RepObjectInfo.GUID.Equals(objectInfo.GUID))
                    continue;

                return GetCurrentResultObjects().IndexOf(queryObject);
            }

            return -1;
        }

        /// <summary>
        /// An empty filter drops the filtered list, so reads fall back to the full list. Otherwise
        /// the filtered list is rebuilt from the full list in that list's order, so a sort that was
        /// applied only to the previous filtered list is lost.
        /// </summary>
        public void ApplyFilter(Filter filter, List<string> columnNames)
        {
            if (filter.IsEmpty)
            {
                mFilteredQueryResultObjects = null;
                return;
            }

            mFilteredQueryResultObjects = new List<object>();

            foreach (object queryResult in mQueryResultObjects)
            {
                RepObjectInfo repObject =
                        GetRepObjectInfo(queryResult);

                RepositorySpec repSpec =
                    GetRepositorySpec(queryResult);

                if (!IsMatch(filter, columnNames, repObject, repSpec))
                    continue;

                mFilteredQueryResultObjects.Add(queryResult);
            }
        }

        /// <summary>
        /// Sorts the current list in place. In single-repository mode a sort by the repository
        /// column returns at once without sorting or reversing, because all rows there share one
        /// repository. Descending order comes from sorting ascending and then reversing: for
        /// example, ids 3,1,2 sort to 1,2,3 and then become 3,2,1.
        /// </summary>
        public void Sort(string key, bool ascending)
        {
            if (!AreExtendedRepObjectInfos())
            {
                if (key == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
                    return;

                GetCurrentResultObjects().Sort(GetComparer(key));
            }
            else
            {
                // The wrapper comparer handles the repository column itself and unwraps the rows
                // for every other key.
                GetCurrentResultObjects().Sort(
                    new ExtendedRepObjectInfoComparer(key, GetComparer(key)));
            }

            if (ascending)
                return;

            GetCurrentResultObjects().Reverse();
        }

        public static List<object> BuildExtendedRepObjectInfos(QueryResult queryResult)
        {
            List<object> extendedRepInfos = new List<object>();
            // Each repository's objects are wrapped with that repository's spec and appended in
            // repository order.
            for (int i = 0; i < queryResult.Result.Length; i++)
            {
                foreach (RepObjectInfo repObjectInfo in queryResult.Result[i])
                {
                    extendedRepInfos.Add(new ExtendedRepObjectInfo(
                        queryResult.RepInfos[i].GetRepSpec(), repObjectInfo));
                }
            }

            return extendedRepInfos;
        }


        /// <summary>
        /// Only the first repository's objects are read.
        /// </summary>
        public static List<object> BuildRepObjectInfos(QueryResult queryResult)
        {
            List<object> repObjectInfos = new List<object>();

            foreach (RepObjectInfo repObjectInfo in queryResult.Result[0])
                repObjectInfos.Add(repObjectInfo);

            return repObjectInfos;
        }

        /// <summary>
        /// A non-parameterized filter accepts a row when any column's text fully matches. A
        /// parameterized filter needs every column to match its parameter. Cell text comes from
        /// RepObjectInfoView.GetColumnText, so filtering sees the same text the view displays.
        /// </summary>
        bool IsMatch(
            Filter filter,
            IList<string> columnNames,
            RepObjectInfo repObject,
            RepositorySpec repSpec)
        {
            if (filter.IsNonParameterizedFilter)
                return IsFullMatch(filter, columnNames, repObject, repSpec);

            return IsFilterParameterized(filter, columnNames, repObject, repSpec);
        }

        bool IsFullMatch(
            Filter filter,
            IList<string> columnNames,
            RepObjectInfo repObject,
            RepositorySpec repSpec)
        {
            // With no columns, a full-match filter rejects every row.
            foreach(string columnName in columnNames)
            {
                if (filter.MatchFull(RepObjectInfoView.GetColumnText(
                    repSpec,
                    repObject,
                    columnName)))
                {
                    return true;
                }
            }

            return false;
        }

        bool IsFilterParameterized(
            Filter filter,
            IList<string> columnNames,
            RepObjectInfo repObject,
            RepositorySpec repSpec)
        {
            // With no columns, a parameterized filter accepts every row.
            foreach (string columnName in columnNames)
            {
                if (!filter.MatchParameter(
                    RepObjectInfoView.GetColumnText(
                        repSpec,
                        repObject,
                        columnName),
                    columnName))
                {
                    return false;
                }
            }

            return true;
        }

        bool AreExtendedRepObjectInfos()
        {
            return mRepSpec == null;
        }

        List<object> GetCurrentResultObjects()
        {
            if (mFilteredQueryResultObjects == null)
                return mQueryResultObjects;

            return mFilteredQueryResultObjects;
        }

        /// <summary>
        /// Each comparer gets the server only in single-repository mode and gets null in wrapped
        /// mode. Object types without a comparer give null, and List.Sort then uses the default
        /// comparer.
        /// </summary>
        IComparer<object> GetComparer(string key)
        {
            switch (mObjectType)
            {
                case EnumQueryObjectType.Branch:
                    return new BranchesViewComparer(key,
                        mRepSpec == null ? null : mRepSpec.Server);
                case EnumQueryObjectType.Changeset:
                    return new ChangesetsViewComparer(key,
                        mRepSpec == null ? null : mRepSpec.Server);
                case EnumQueryObjectType.Label:
                    return new LabelsViewComparer(key,
                        mRepSpec == null ? null : mRepSpec.Server);
                case EnumQueryObjectType.Shelf:
                    return new ShelvesViewComparer(key,
                        mRepSpec == null ? null : mRepSpec.Server);
                case EnumQueryObjectType.AttributeType:
                    return new AttributesViewComparer(key,
                        mRepSpec == null ? null : mRepSpec.Server);
                case EnumQueryObjectType.CodeReview:
                    return new CodeReviewsViewComparer(key,
                        mRepSpec == null ? null : mRepSpec.Server);

                case EnumQueryObjectType.Unknown:
                case EnumQueryObjectType.Attribute:
                case EnumQueryObjectType.Revision:
                case EnumQueryObjectType.Repository:
                    break;
            }

            return null;
        }

        /// <summary>
        /// The full result rows, in their last sorted order.
        /// </summary>
        List<object> mQueryResultObjects;
        /// <summary>
        /// Null when no filter is applied; otherwise the rows that passed the last filter, in the
        /// order they were last sorted.
        /// </summary>
        List<object> mFilteredQueryResultObjects;

        EnumQueryObjectType mObjectType;
        RepositorySpec mRepSpec;
    }
}
