using System;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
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
            ChangeInfo moved = GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes.Find(
                    change => change.ChangeTypes == ChangeTypes.MovedChanged);
            PendingChangeInfo row = new PendingChangeInfo(
                mWk.Info.ClientPath, null, moved, null, new PendingChangesViewCheckedStateManager());

            string text = row.GetItemString();
            ColorInsideLineTextRegion region = Assert.Single(row.GetMovedColors());

            Assert.Equal(Path.Combine("docs", "a.txt") + " to " + Path.Combine("docs", "old", "a.txt"), text);
            Assert.Equal("old" + Path.DirectorySeparatorChar,
                text.Substring(region.InitialColumn, region.EndColumn - region.InitialColumn));
        }

        readonly TestWorkspace mWk;
    }
}
