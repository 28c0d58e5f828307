/*
 * Tests InputValidator's checks for names, workspace paths, changelists and server connections,
 * each of which returns a bool and passes its message back through an out parameter. The name
 * checks are called without an environment, while the second test needs HomeTestEnvironment
 * because it creates a repository, a workspace and a changelist file.
 */
using System.IO;

using Codice.CM.Common;
using Xunit;

namespace PlasticGui.Tests.Home
{
    /// <summary>
    /// Shares the collection with the other classes that replace Plastic.API, so these tests never
    /// run at the same time as theirs.
    /// </summary>
    [Collection("PlasticAPI")]
    public class InputValidatorTests
    {
        [Fact]
        public void NamesAreCheckedForEmptinessCharactersAndLength()
        {
            // Reused by every call; each failing call overwrites it, so each message assertion
            // must come directly after its own call.
            string error;

            Assert.True(InputValidator.IsValidRepositoryName("project/game", out error));
            Assert.True(InputValidator.IsValidRepSpec("game@localhost:8087", out error));
            Assert.True(InputValidator.IsValidWorkspaceName("wk", out error));
            Assert.True(InputValidator.IsValidBranchName("task001", out error));

            Assert.False(InputValidator.IsValidBranchName(string.Empty, out error));
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.BranchNameEmpty), error);
            Assert.False(InputValidator.IsValidLabelName("BL:001", out error));
            Assert.Equal("The label name can't contain the character ':'.", error);
            // 101 characters is one more than the 100-character limit that the expected message
            // names.
            Assert.False(InputValidator.IsValidWorkspaceName(new string('w', 101), out error));
            Assert.Equal("The workspace name can't be longer than 100 characters.", error);
            // A repspec with nothing after '@' is refused; its message is not checked.
            Assert.False(InputValidator.IsValidRepSpec("game@", out error));
            Assert.False(InputValidator.IsValidAttributeName("status@", out error));
            // "Default" is refused as reserved even though all its characters are allowed.
            Assert.False(InputValidator.IsValidChangelistName("Default", out error));
            Assert.Equal("'Default' is a reserved changelist name.", error);
        }

        [Fact]
        public void WorkspacePathsChangelistsAndServersAreChecked()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                string error;

                // Accepted even though neither "new" nor "wk" exists yet under the temp folder.
                Assert.True(InputValidator.IsValidWorkspacePath(Path.Combine(env.TempFolder, "new", "wk"), out error));
                Assert.False(InputValidator.IsValidWorkspacePath(string.Empty, out error));
                Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.WorkspacePathEmpty), error);
                // An embedded NUL character makes the path invalid.
                Assert.False(InputValidator.IsValidWorkspacePath(env.TempFolder + "\0wk", out error));
                Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.InvalidCharsInPath), error);

                Plastic.API.CreateRepository(env.Server, "game");
                WorkspaceInfo wkInfo = Plastic.API.CreateWorkspace(
                    Path.Combine(env.TempFolder, "wk"), "wk", "game@" + env.Server);
                // Writes the changelist file straight into the new workspace's .plastic folder, so
                // the only changelist on record is "docs" and "art" is unknown.
                File.WriteAllLines(Path.Combine(wkInfo.ClientPath, ".plastic", "plastic.changelists"), new[] { "docs\t\tFalse\t" });

                Assert.True(InputValidator.CheckChangelistExists(wkInfo, "docs", out error));
                Assert.False(InputValidator.CheckChangelistExists(wkInfo, "art", out error));
                Assert.True(InputValidator.CheckServerConnection(env.Server, out error));
                // No server answers at this name, so the connection check fails with the
                // server-not-available message.
                Assert.False(InputValidator.CheckServerConnection("no server", out error));
                Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryServerIsNotAvailable), error);
            }
        }
    }
}
