using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using PlasticGui;
using PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.Open;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class WorkspaceItemsTests : IDisposable
    {
        public WorkspaceItemsTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "wkitems-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();

            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            Plastic.API.CreateRepository(server, "game");
            mWkInfo = Plastic.API.CreateWorkspace(
                Path.Combine(mTempFolder, "wk"), "wk", "game@" + server);
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void OpenWithResolvesTheProgramAndStoresTheChoices()
        {
            string file = WriteFile("readme.txt", "hello");

            OpenWithDataStore.Save(new List<OpenWithProgram>
            {
                new OpenWithProgram { Header = "Editor", Path = "/usr/bin/editor", Shortcut = "E" }
            });
            AnnotateOnServerDataStore.Add("game@remote:8087", "game@local:8087");

            OpenWithProgram program = Assert.Single(OpenWithDataStore.GetOpenWithOptions());
            string processFileName;
            string processArguments;
            OpenOperation.GetOpenFileWithProcessInfo(
                program.Path, file, out processFileName, out processArguments);

            Assert.Equal(new[] { "Editor", "E", "@file" }, new[] { program.Header, program.Shortcut, program.Arguments });
            Assert.Equal("/usr/bin/editor", processFileName);
            Assert.Equal("\"" + file + "\"", processArguments);
            Assert.Equal(new[] { "game@remote:8087" }, AnnotateOnServerDataStore.GetStoredServers("game@local:8087"));
            Assert.Empty(AnnotateOnServerDataStore.GetStoredServers("other@local:8087"));
        }

        [Fact]
        public void FilePlasticLinkOfAWorkspaceFileIsRecognizedAndReadBack()
        {
            string file = WriteFile(Path.Combine("src", "main file.cs"), "class A { }");
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(mWkInfo);

            string link = GluonGui.WorkspaceWindow.Views.GetFilePlasticLink.From(
                mWkInfo.ClientPath, repSpec, "3", file);

            Assert.True(IsFilePlasticLink.FromArgs(link));
            Assert.False(IsFilePlasticLink.FromArgs("plastic://" + repSpec.Server + "/repos/game"));

            Uri uri = new Uri(link);
            Assert.Equal("/src/main file.cs", IsFilePlasticLink.GetPathFromUri(uri));
            Assert.Equal("3", IsFilePlasticLink.GetChangesetFromUri(uri));
            Assert.Null(IsFilePlasticLink.GetBranchFromUri(uri));
            Assert.Equal(repSpec.ToString(), CreateRepSpecFromUri.GetRepSpecFromUri(uri).ToString());
        }

        string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(mWkInfo.ClientPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        readonly string mTempFolder;
        readonly WorkspaceInfo mWkInfo;
    }
}
