/*
 * Returns the cached merged-difference set for a source changeset, branch and repository, creating
 * and storing one on the first request.
 */
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public partial class DiffViewDifferencesSet
    {
        MergedDifferenceSet GetMergedDiffSet(
            LinkRealizationInfo link, RepositorySpec repSpec, string branchName)
        {
            // Links that share source changeset, branch and repository all get the set built for
            // the first of them.
            string key = string.Format("{0}@{1}@{2}",
                link.SourceObject.ChangesetId, branchName, repSpec);

            MergedDifferenceSet result;
            if (mMergedDiffs.TryGetValue(key, out result))
                return result;

            result = new MergedDifferenceSet();
            result.Link = link;
            result.RepSpec = repSpec;
            result.BranchName = branchName;
            mMergedDiffs.Add(key, result);
            return result;
        }
    }
}
