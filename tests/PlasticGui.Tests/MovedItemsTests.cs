/*
 * Moves a checked-in file into a subfolder and checks two ways of showing the move. Both must show
 * it as a single move, with only the inserted part of the path coloured: first as a
 * pending-changes row, then, after check-in, as a row in the changeset diff tree. Each test gets
 * its own TestWorkspace, which Dispose releases. The ConfigFolder collection keeps these tests
 * from running in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class MovedItemsTests : IDisposable
    {
        public MovedItemsTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void PendingChangesRowOfAMovedFileColoursWhatDiffersInItsPaths()
        {
            Directory.CreateDirectory(mWk.GetPath("docs/old"));
            mWk.CheckinFiles("docs/a.txt=a");
            File.Move(mWk.GetPath("docs/a.txt"), mWk.GetPath("docs/old/a.txt"));
            // The moved-matching options let status pair the old and new paths, and the test picks
            // the one change typed MovedChanged.
            ChangeInfo moved = GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes.Find(
                    change => change.ChangeTypes == ChangeTypes.MovedChanged);
            PendingChangeInfo row = new PendingChangeInfo(
                mWk.Info.ClientPath, null, moved, null, new PendingChangesViewCheckedStateManager());

            string text = row.GetItemString();
            // Assert.Single fails unless exactly one region is coloured.
            ColorInsideLineTextRegion region = Assert.Single(row.GetMovedColors());

            Assert.Equal(Path.Combine("docs", "a.txt") + " to " + Path.Combine("docs", "old", "a.txt"), text);
            // Take "docs/a.txt to docs/old/a.txt". The prefix "docs/a.txt to docs/" is 19
            // characters, so the region runs from column 19 to column 23 and covers just "old/".
            // The separator has the same length on every platform, so these columns hold there
            // too.
            Assert.Equal("old" + Path.DirectorySeparatorChar,
                text.Substring(region.InitialColumn, region.EndColumn - region.InitialColumn));
        }

        [Fact]
        public void ChangesetDiffWindowShowsACheckedInMoveAsMovedWithItsPathsColoured()
        {
            Directory.CreateDirectory(mWk.GetPath("docs/old"));
            mWk.CheckinFiles("docs/a.txt=a");
            File.Move(mWk.GetPath("docs/a.txt"), mWk.GetPath("docs/old/a.txt"));
            ChangesetInfo changeset = mWk.Api.GetChangesetInfoFromId(
                mWk.Info, mWk.Api.CheckinPendingChanges(mWk.Info, "moved"));

            List<ClientDiff> diffs = ((IGetDifferences)new GetDifferences()).ForChangeset(mWk.RepSpec, changeset);
            DiffViewDifferencesSet set = null;
            // ForClientDiffs hands its result to the callback, and the lambda captures it in set
            // for the steps below.
            new CalculateDiffViewDifferencesSet(mWk.Info, new BranchResolver()).ForClientDiffs(
                diffs, null, false, false, (clientDiffs, result, fromToggle) => set = result);
            DiffTree tree = new DiffTree();
            tree.BuildCategories(set, new BranchResolver());
            ChangeCategory moved = (ChangeCategory)tree.GetNodes().Find(
                category => ((ChangeCategory)category).Type == ChangeCategoryType.Moved);
            // The Moved category is expected to hold the single moved file as its first child.
            ClientDiffInfo row = (ClientDiffInfo)moved.GetChild(0);
            string text = row.GetPathString();
            ColorInsideLineTextRegion region = Assert.Single(row.GetMovedColors());

            // Changeset paths are rooted at "/" and use forward slashes whatever the platform.
            Assert.Equal("/docs/a.txt to /docs/old/a.txt", text);
            Assert.Equal("old/", text.Substring(region.InitialColumn, region.EndColumn - region.InitialColumn));
            Assert.Empty(set.Deleted);
            // The move must not also be reported as a deletion of the old path or an addition of
            // the new one.
            Assert.DoesNotContain(set.Added, entry => entry.Path == "/docs/old/a.txt");
            Assert.Equal(diffs.Count, mWk.Api.GetChangesetDifferences(diffs[0].Mount, changeset).Count);
        }

        readonly TestWorkspace mWk;
    }
}
