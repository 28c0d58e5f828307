/*
 * Checks that MergeViewTitle.Get builds the localized title for each kind of merge source: a
 * cherry-picked changeset, a shelve, a branch merged into another, and no source at all.
 */
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Merge;
using Xunit;

namespace PlasticGui.Tests
{
    public class MergeViewTests
    {
        [Fact]
        public void MergeViewTitleNamesTheMergeSource()
        {
            ChangesetInfo changeset = new ChangesetInfo { ChangesetId = 7 };
            ChangesetInfo shelve = new ChangesetInfo { ChangesetId = -3 };
            BranchInfo task = new BranchInfo { Name = "/main/task" };
            BranchInfo main = new BranchInfo { Name = "/main" };

            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetCherryPick, 7L),
                MergeViewTitle.Get(changeset, null, EnumMergeType.ChangesetCherryPick));
            // The merge type is still ChangesetCherryPick, but the negative id makes Get return
            // the shelve title, and that title shows the id's magnitude, so -3 appears as 3.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.ApplyShelve, 3L),
                MergeViewTitle.Get(shelve, null, EnumMergeType.ChangesetCherryPick));
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.BranchMergeTo, "/main/task", "/main"),
                MergeViewTitle.Get(task, main, EnumMergeType.BranchMergeTo));
            // With no source and no destination, the title is an empty string rather than a
            // formatted message.
            Assert.Equal(string.Empty, MergeViewTitle.Get(null, null, EnumMergeType.BranchLabelMerge));
        }
    }
}
