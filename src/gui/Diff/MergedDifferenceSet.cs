/*
 * Holds one merge link's entries, repository and branch name, split by kind. The lists start
 * empty, and DiffViewDifferencesSet fills them through its overloads that take a
 * LinkRealizationInfo.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public class MergedDifferenceSet
    {
        public LinkRealizationInfo Link;
        public RepositorySpec RepSpec;

        public string BranchName;

        public List<DiffViewEntry> MergeAdded = new List<DiffViewEntry>();
        public List<DiffViewEntry> MergeChanged = new List<DiffViewEntry>();
        public List<DiffViewEntry> Merged = new List<DiffViewEntry>();
        public List<DiffViewEntry> MergeMoved = new List<DiffViewEntry>();
        public List<DiffViewEntry> MergeDeleted = new List<DiffViewEntry>();
    }
}
