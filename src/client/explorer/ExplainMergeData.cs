/*
 * Collects, per repository, the changesets a merge involves and turns them into a branch explorer
 * tree filter. ExplainMergeData holds a list of RepositoryExplainMergeData entries. Each entry is
 * built from a merge source and result and keeps changeset ids. On the first BuildFilter call it
 * resolves those ids to GUIDs through Plastic.API and caches them for later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.Commands.Merge;
using Plastic = PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class ExplainMergeData
    {
        public bool IsEmpty()
        {
            // A null list counts the same as an empty one.
            return RepositoryExplainMergeDataList == null
                || RepositoryExplainMergeDataList.Count == 0;
        }

        /// <summary>
        /// Returns the largest base count among the entries, or 0 for an empty list; e.g. entries
        /// with 1 and 2 bases give 2.
        /// </summary>
        public int GetMaxNumberOfBases()
        {
            int result = 0;
            foreach (RepositoryExplainMergeData data in RepositoryExplainMergeDataList)
            {
                if (data.BaseCsets.Count > result)
                    result = data.BaseCsets.Count;
            }
            return result;
        }

        public List<RepositoryExplainMergeData>
            RepositoryExplainMergeDataList = new List<RepositoryExplainMergeData>();
    }

    public class RepositoryExplainMergeData
    {
        public RepositorySpec RepSpec
        {
            get { return mRepSpec; }
        }

        public long SrcCset
        {
            get { return mSrcCset; }
        }

        public long DstCset
        {
            get { return mDstCset; }
        }

        public List<long> BaseCsets
        {
            get { return mBaseCsets; }
        }

        internal ExplainMergeExplorerTreeFilter BuildFilter(BrExTree brExTree)
        {
            // The filter takes GUIDs rather than ids, so they must be resolved first.
            CalculateGuids();

            return new ExplainMergeExplorerTreeFilter(
                brExTree,
                mMergeType,
                mSrcCsetGuid,
                mDstCsetGuid,
                mIntervalCsetGuid,
                mBaseCsetsGuids);
        }

        public RepositoryExplainMergeData(
            MergeSource mergeSource,
            MergeResult mergeResult)
        {
            mRepSpec = mergeSource.repInfo.GetRepSpec();

            mMergeType = MergeTypeTranslator.GetMergeType(mergeSource);

            mBaseCsets = new List<long>();

            // With null AncestorCsetIds, BaseCsets stays an empty list rather than null.
            if (mergeResult.AncestorCsetIds != null)
                mBaseCsets.AddRange(mergeResult.AncestorCsetIds);

            mSrcCset = mergeSource.srcCsetId;

            mDstCset = mergeSource.dstCsetId;

            // The source's ancestor changeset is kept apart from the result's base changesets and
            // reaches the filter as the interval changeset.
            mIntervalCset = mergeSource.ancestorCsetId;
        }

        void CalculateGuids()
        {
            // A non-null mBaseCsetsGuids marks the GUIDs as resolved, so repeated calls make no
            // further API lookups.
            if (mBaseCsetsGuids != null)
                return;

            mBaseCsetsGuids = new ArrayList();

            foreach (long baseCset in mBaseCsets)
            {
                mBaseCsetsGuids.Add(Plastic.API.GetChangesetGuid(mRepSpec, baseCset));
            }

            mSrcCsetGuid = Plastic.API.GetChangesetGuid(mRepSpec, mSrcCset);

            mDstCsetGuid = Plastic.API.GetChangesetGuid(mRepSpec, mDstCset);

            mIntervalCsetGuid = Plastic.API.GetChangesetGuid(mRepSpec, mIntervalCset);
        }

        RepositorySpec mRepSpec;
        MergeType mMergeType;
        List<long> mBaseCsets;

        long mSrcCset;
        long mDstCset;
        long mIntervalCset;

        Guid mSrcCsetGuid;
        Guid mDstCsetGuid;
        Guid mIntervalCsetGuid;
        IList mBaseCsetsGuids;
    }
}
