/*
 * Contract that answers, for a MergeConflict or a Difference, whether it is a possible candidate
 * for a given side (Src or Dst) and Language.
 */
using Codice.CM.Common.Merge;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public interface IAddedCandidateChecker
    {
        bool IsPossibleCandidate(MergeConflict conflict, AddedContributor contributor, Language language);

        bool IsPossibleCandidate(Difference difference, AddedContributor contributor, Language language);
    }
}
