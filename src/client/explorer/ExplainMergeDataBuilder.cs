/*
 * Builds an ExplainMergeData from a merge by visiting the top-level merge and then, recursively,
 * the nested merge of each writable Xlink conflict. One entry is added per non-empty merge, in
 * depth-first order.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.Commands.Merge;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public static class ExplainMergeDataBuilder
    {
        public static ExplainMergeData BuildExplainMergeData(
            MergeSource mergeSource,
            MergeResult mergeResult)
        {
            ExplainMergeData result = new ExplainMergeData();

            FillExplainMergeDataList(
                mergeSource, mergeResult,
                result.RepositoryExplainMergeDataList);

            return result;
        }

        static void FillExplainMergeDataList(
            MergeSource mergeSource,
            MergeResult mergeResult,
            List<RepositoryExplainMergeData> explainMergeDataList)
        {
            // An empty merge is skipped together with all of its nested Xlink merges, because the
            // recursion below is never reached.
            if (IsEmptyMerge(mergeSource, mergeResult))
                return;

            RepositoryExplainMergeData data = new RepositoryExplainMergeData(
                mergeSource, mergeResult);

            explainMergeDataList.Add(data);

            // Without a conflicts object there are no nested Xlink merges to visit.
            if (mergeResult.ResultConflicts == null)
                return;

            foreach (ClientWritableXlinkConflict conflict in
                     mergeResult.ResultConflicts.WritableXlinkConflicts)
            {
                FillExplainMergeDataList(
                    conflict.XlinkMergeSource,
                    conflict.XlinkMergeResult,
                    explainMergeDataList);
            }
        }


        static bool IsEmptyMerge(
            MergeSource mergeSource,
            MergeResult mergeResult)
        {
            // A merge counts as empty when either input is null, the source changeset id is
            // negative, or the status is up to date, already merged, or unable to calculate an
            // ancestor.
            return mergeSource == null ||
                   mergeSource.srcCsetId < 0 ||
                   mergeResult == null ||
                   mergeResult.ResultStatus == MergeResultStatus.UPTODATE ||
                   mergeResult.ResultStatus == MergeResultStatus.ALREADYMERGED ||
                   mergeResult.ResultStatus == MergeResultStatus.CANTCALCULATEANCESTOR;
        }
    }
}
