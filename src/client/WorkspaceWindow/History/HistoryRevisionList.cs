/*
 * Holds the history entries of one item and an optional filtered subset. GetRevisions returns the
 * filtered list when one exists, else the full list, and every count, row lookup and sort works on
 * that result. Filter always rebuilds the subset from the full list, so filters replace each other
 * rather than stack. Sorting while a filter is active reorders only the subset, and a later Filter
 * rebuilds in the full list's order. The full list is the caller's own list object, so sorting
 * without a filter reorders it in place.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.History
{
    public class HistoryRevisionList
    {
        public HistoryRevisionList(
            string wkPath,
            RepositorySpec repSpec,
            List<RepObjectInfo> revisions)
        {
            mWkPath = wkPath;
            mRepSpec = repSpec;
            mRevisions = revisions;
        }

        public int GetCount()
        {
            return GetRevisions().Count;
        }

        public List<RepObjectInfo> GetRevisions()
        {
            if (mFilteredRevisions != null)
                return mFilteredRevisions;

            return mRevisions;
        }

        public RepObjectInfo GetRevision(int row)
        {
            // A row at or beyond the count returns null instead of throwing.
            if (GetRevisions().Count <= row)
                return null;

            return GetRevisions()[row];
        }

        public RepObjectInfo GetRevision(string changeset)
        {
            foreach (RepObjectInfo revision in GetRevisions())
            {
                if (!(revision is HistoryRevision))
                    continue;

                // Only HistoryRevision entries can match, and the first entry with the parsed
                // changeset number is returned. Convert.ToInt64 turns a null string into 0 and
                // throws on non-numeric text.
                if ((revision as HistoryRevision).ChangeSet == Convert.ToInt64(changeset))
                    return revision;
            }

            return null;
        }

        public int GetRow(RepObjectInfo revision)
        {
            if (revision == null)
                return -1;

            // Returns -1 for null and for an entry not in the active list.
            return GetRevisions().IndexOf(revision);
        }

        public void Sort(string key, bool bAscending)
        {
            List<RepObjectInfo> revisions = GetRevisions();
            // Sorts the active list in place ascending. Descending order is produced by reversing
            // afterwards, which also reverses the order of entries the comparer treats as equal.
            revisions.Sort(new HistoryViewComparer(mWkPath, mRepSpec, key));

            if (!bAscending)
                revisions.Reverse();
        }

        public void Filter(
            Filter filter,
            List<string> columnNames,
            List<long> branchSelection,
            List<SEID> userSelection)
        {
            // With no text filter and no branch or user selection, the subset is dropped and the
            // full list shows again. If only userSelection is given, every entry still passes,
            // because the branch test only runs when branchSelection is set.
            if ((filter == null || filter.IsEmpty) &&
                branchSelection == null &&
                userSelection == null)
            {
                mFilteredRevisions = null;
                return;
            }

            // An entry is kept only if it passes both the text test and the branch/user test.
            mFilteredRevisions = new List<RepObjectInfo>();
            foreach (RepObjectInfo revision in mRevisions)
            {
                if (!IsFilterMatch(filter, columnNames, revision))
                    continue;

                if (!IsBranchFilterMatch(revision, branchSelection, userSelection))
                    continue;

                mFilteredRevisions.Add(revision);
            }
        }

        bool IsFilterMatch(Filter filter, List<string> columnNames, RepObjectInfo revision)
        {
            if (filter == null || filter.IsEmpty)
                return true;

            // A plain filter needs any one column's text to match, while a parameterized filter
            // needs every column to match.
            return filter.IsNonParameterizedFilter ?
                IsFullMatch(revision, filter, columnNames) :
                IsFilterParameterized(revision, filter, columnNames);
        }

        bool IsBranchFilterMatch(
            RepObjectInfo revision,
            List<long> branchSelection,
            List<SEID> userSelection)
        {
            // Once branchSelection is set, userSelection is used with Contains too, so both must
            // be supplied together.
            if (branchSelection == null)
                return true;

            if(revision is HistoryRevision)
            {
                HistoryRevision revHistory = (HistoryRevision)revision;
                return
                    userSelection.Contains(revHistory.Owner) &&
                    branchSelection.Contains(revHistory.BranchId);
            }

            if (revision is MoveRealizationInfo)
            {
                MoveRealizationInfo revMove = (MoveRealizationInfo)revision;
                // A move passes when its owner is selected and either its source or its
                // destination branch is selected.
                return
                    userSelection.Contains(revMove.Owner) &&
                    (branchSelection.Contains(revMove.SrcDirRev.BranchId)
                    || branchSelection.Contains(revMove.DstDirRev.BranchId));
            }

            if(revision is RemovedRealizationInfo)
            {
                RemovedRealizationInfo revRemoval = (RemovedRealizationInfo)revision;
                return
                    userSelection.Contains(revRemoval.Owner) &&
                    branchSelection.Contains(revRemoval.DirRev.BranchId);
            }

            // Entries of any other type are never excluded by branch or user.
            return true;
        }

        bool IsFullMatch(RepObjectInfo revision, Filter filter, IList<string> columnNames)
        {
            foreach (string column in columnNames)
            {
                string columnText = HistoryInfoView.GetColumnText(mWkPath, mRepSpec, revision, column);

                if (filter.MatchFull(columnText))
                    return true;
            }

            return false;
        }

        bool IsFilterParameterized(RepObjectInfo revision, Filter filter, IList<string> columnNames)
        {
            foreach (string column in columnNames)
            {
                string columnText = HistoryInfoView.GetColumnText(mWkPath, mRepSpec, revision, column);

                if (!filter.MatchParameter(columnText, column))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Null while no filter is active, and then GetRevisions falls back to mRevisions.
        /// </summary>
        List<RepObjectInfo> mFilteredRevisions;

        readonly List<RepObjectInfo> mRevisions;
        readonly RepositorySpec mRepSpec;
        readonly string mWkPath;
    }
}
