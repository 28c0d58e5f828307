/*
 * Checks that GUI settings, pending-changes comments and server banners are written as key=value
 * lines to files in a temporary config folder and read back from there. The constructor points
 * PLASTIC_CONFIG_FOLDER at a new folder for each test. Dispose clears the variable, sets
 * PlasticGuiConfig back to its default file name, calls ResetForTesting and deletes the folder, so
 * later tests don't keep using this folder.
 */
using System;
using System.IO;

using PlasticGui;
using PlasticGui.Banner;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class SettingsTests : IDisposable
    {
        public SettingsTests()
        {
            mConfigFolder = Path.Combine(Path.GetTempPath(), "plasticsettings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mConfigFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mConfigFolder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            PlasticGuiConfig.SetConfigFile(PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);
            PlasticGuiConfig.ResetForTesting();
            Directory.Delete(mConfigFolder, true);
        }

        [Fact]
        public void GuiSettingsSavedThroughTheConfigApiAreWrittenToPlasticGuiConf()
        {
            string configFile = Path.Combine(mConfigFolder, PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);
            // The config file is switched to one inside the temporary folder, and ResetForTesting
            // follows, in the same order as in Dispose.
            PlasticGuiConfig.SetConfigFile(configFile);
            PlasticGuiConfig.ResetForTesting();

            string wkPath = Path.Combine(mConfigFolder, "workspaces", "game");
            IPlasticConfigAPI configApi = new PlasticConfigAPI();
            configApi.SaveLastOpenedWorkspace(wkPath);
            configApi.SaveDefaultWorkspaceRoot(wkPath);

            string[] lines = File.ReadAllLines(configFile);
            Assert.Contains("CurrentWorkspace=" + wkPath, lines);
            // DefaultWorkspaceRoot is stored as the parent folder of the path passed in (the
            // workspaces folder), while CurrentWorkspace keeps the full path.
            Assert.Contains("DefaultWorkspaceRoot=" + Path.GetDirectoryName(wkPath), lines);
            Assert.Equal(wkPath, PlasticGuiConfigData.Load(configFile).CurrentWorkspace);
        }

        [Fact]
        public void PendingChangesCommentIsKeptPerWorkspace()
        {
            string configFile = Path.Combine(mConfigFolder, "pendingchangescomments.conf");
            Guid wkGuid = Guid.NewGuid();

            PendingChangesCommentsStorage.SetConfigFile(configFile);
            PendingChangesCommentsStorage.LoadFromConfigFile(configFile);
            PendingChangesCommentsStorage.SaveComment(wkGuid, "fix the build");
            // Reloading from the file before reading shows that the comment was written to disk.
            PendingChangesCommentsStorage.LoadFromConfigFile(configFile);

            Assert.Equal("fix the build", PendingChangesCommentsStorage.GetComment(wkGuid));
            // A workspace with no saved comment gives an empty string.
            Assert.Equal(string.Empty, PendingChangesCommentsStorage.GetComment(Guid.NewGuid()));
        }

        [Fact]
        public void BannerIsSavedPerServer()
        {
            // No file is set here; banner.conf is found through PLASTIC_CONFIG_FOLDER, which is
            // why the assertion reads it from mConfigFolder.
            BannerConfig.SaveForServer("game:8087", "maintenance at 18:00");

            Assert.Equal("maintenance at 18:00", BannerConfig.GetForServer("game:8087"));
            // A server with no saved banner gives null, unlike the empty string for a missing
            // comment.
            Assert.Null(BannerConfig.GetForServer("other:8087"));
            Assert.Contains("game:8087=maintenance at 18:00",
                File.ReadAllLines(Path.Combine(mConfigFolder, "banner.conf")));
        }

        readonly string mConfigFolder;
    }
}
