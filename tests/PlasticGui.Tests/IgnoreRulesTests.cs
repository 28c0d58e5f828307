/*
 * Tests how ignore.conf rules are set up for a workspace laid out like a Unity project, with
 * Assets and ProjectSettings folders made in the constructor. The tests check that a new workspace
 * gets the Unity rules. They also check that an ignore file in the global config leaves the
 * workspace without its own. A third test checks that the pending-changes refresh completes an
 * existing workspace ignore file only on its first call.
 */
using System;
using System.IO;

using Codice.Utils;
using PlasticGui.Help.Conditions;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class IgnoreRulesTests : IDisposable
    {
        public IgnoreRulesTests()
        {
            mWk = new TestWorkspace();
            mWk.Write("ProjectSettings.txt", "unused");
            Directory.CreateDirectory(mWk.GetPath("Assets"));
            Directory.CreateDirectory(mWk.GetPath("ProjectSettings"));
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void UnityWorkspaceGetsAnIgnoreFileWithTheUnityRules()
        {
            InitIgnoredRules.ForWorkspace(mWk.Info);

            string[] rules = File.ReadAllLines(mWk.GetPath("ignore.conf"));
            Assert.Contains("Library", rules);
            Assert.Contains(UnityConditions.UNITY_DIR_MON_SYNC_FILE_RULE, rules);
        }

        [Fact]
        public void IgnoreFileOfTheGlobalConfigKeepsTheWorkspaceWithoutOne()
        {
            // The global ignore file sits under the user config folder, in a path built from the
            // server with ':' replaced by '_', then the repository name and workspacetree.
            string globalIgnore = Path.Combine(UserConfigFolder.GetFolder(), "globalconfig",
                mWk.RepSpec.Server.Replace(':', '_'), mWk.RepSpec.Name, "workspacetree", "ignore.conf");
            Directory.CreateDirectory(Path.GetDirectoryName(globalIgnore));
            File.WriteAllText(globalIgnore, "Library\n");

            InitIgnoredRules.ForUnityWorkspace(mWk.Info);

            Assert.True(IsIgnoreConfigDefined.InGlobalConfig(mWk.Info));
            Assert.False(IsIgnoreConfigDefined.InWorkspace(mWk.Info.ClientPath));
        }

        [Fact]
        public void RefreshCompletesTheWorkspaceIgnoreFileOnlyTheFirstTime()
        {
            mWk.Write("ignore.conf", "Library\n");
            RefreshPendingChangesView refresh = new RefreshPendingChangesView();
            int refreshed = 0;

            // The first call appends the Unity sync-file rule to the existing Library line. After
            // the file is deleted, the second call on the same instance still runs the refresh
            // callback but writes no file, so refreshed ends at 2.
            refresh.InitIgnoredRulesAndRefreshView(mWk.Info.ClientPath, () => refreshed++);
            Assert.Equal(new[] { "Library", UnityConditions.UNITY_DIR_MON_SYNC_FILE_RULE },
                File.ReadAllLines(mWk.GetPath("ignore.conf")));
            File.Delete(mWk.GetPath("ignore.conf"));
            refresh.InitIgnoredRulesAndRefreshView(mWk.Info.ClientPath, () => refreshed++);

            Assert.Equal(2, refreshed);
            Assert.False(File.Exists(mWk.GetPath("ignore.conf")));
        }

        readonly TestWorkspace mWk;
    }
}
