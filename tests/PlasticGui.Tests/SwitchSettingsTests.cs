/*
 * Checks the per-workspace list of recent branches that RecentBranchesSettings keeps in
 * plasticgui.conf. Saving a branch puts it first without repeating it, and a workspace with
 * nothing saved gets an empty list. A TestWorkspace is created for each test and disposed
 * afterwards.
 */
using System;
using System.Collections.Generic;

using PlasticGui.WorkspaceWindow;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class SwitchSettingsTests : IDisposable
    {
        public SwitchSettingsTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void RecentBranchesKeepTheLastSwitchedFirstWithoutRepeats()
        {
            Guid main = Guid.NewGuid();
            Guid task = Guid.NewGuid();

            RecentBranchesSettings.SaveRecentBranch("plasticgui.conf", mWk.Info.Id, main);
            RecentBranchesSettings.SaveRecentBranch("plasticgui.conf", mWk.Info.Id, task);
            // Saving main, then task, then main again gives main, task: the repeated save moves
            // main to the front instead of adding a second copy.
            RecentBranchesSettings.SaveRecentBranch("plasticgui.conf", mWk.Info.Id, main);

            Assert.Equal(new List<Guid> { main, task },
                RecentBranchesSettings.GetRecentBranches("plasticgui.conf", mWk.Info.Id));
            Assert.Empty(RecentBranchesSettings.GetRecentBranches("plasticgui.conf", Guid.NewGuid()));
        }

        readonly TestWorkspace mWk;
    }
}
