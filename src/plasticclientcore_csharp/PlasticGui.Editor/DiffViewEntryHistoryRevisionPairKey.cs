/*
 * Builds a cache key from the ids of two history revisions, using -1 for a missing side; for
 * example, ids 7 and null give "7:-1".
 */
namespace PlasticGui.Diff
{
    internal partial class DiffViewEntryHistoryRevisionCache
    {
        static string BuildHistoryRevisionPairKey(
            Codice.CM.Common.HistoryRevision leftRevision,
            Codice.CM.Common.HistoryRevision rightRevision)
        {
            return string.Format("{0}:{1}",
                leftRevision == null ? -1 : leftRevision.Id,
                rightRevision == null ? -1 : rightRevision.Id);
        }
    }
}
