/*
 * Checks that GetCurrentWorkspacePath.FromConfig returns the configured CurrentWorkspace when it
 * is a workspace path and otherwise falls back to the test workspace.
 */
using Codice.CM.Common;
using PlasticGui.Configuration;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class CurrentWorkspacePathTests
    {
        [Fact]
        public void ConfiguredWorkspaceIsTakenWhenItIsOneElseTheFirstKnown()
        {
            using (TestWorkspace wk = new TestWorkspace())
            {
                WorkspaceInfo second = wk.CreateOtherWorkspace("second");

                PlasticGuiConfig.Get().Configuration.CurrentWorkspace = second.ClientPath;
                Assert.Equal(second.ClientPath, GetCurrentWorkspacePath.FromConfig());

                // TempFolder is not a workspace path, so the result falls back to wk's own
                // workspace.
                PlasticGuiConfig.Get().Configuration.CurrentWorkspace = wk.TempFolder;
                Assert.Equal(wk.Info.ClientPath, GetCurrentWorkspacePath.FromConfig());
            }
        }
    }
}
