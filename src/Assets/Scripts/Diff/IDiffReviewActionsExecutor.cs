/*
 * Declares reverting a path within code review data, with a flag for local data.
 */
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public interface IDiffReviewActionsExecutor
    {
        void Revert(
            CodeReviewData data, string path, bool bLocalData);
    }
}
