/*
 * Each test builds a TestWorkspace, makes a link with GetFilePlasticLink.From and passes it to
 * ProcessFilePlasticLink.ProcessLink with recording fakes. mRoot is the folder where a new
 * workspace may be created. When no workspace exists for the repository, one is created under
 * mRoot, the item is downloaded and its path is focused. When a workspace already has the item on
 * disk, that workspace is used as it is and mRoot is never created. Dispose removes the test
 * workspace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using GluonGui.WorkspaceWindow.Views;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using Xunit;

namespace PlasticGui.Tests
{
    // plastic:// file links clicked outside the GUI: the item is opened in a Gluon workspace of its repository.
    [Collection("ConfigFolder")]
    public class FilePlasticLinkTests : IDisposable
    {
        public FilePlasticLinkTests()
        {
            mWk = new TestWorkspace();
            // Not created here; the second test relies on it staying absent.
            mRoot = Path.Combine(mWk.TempFolder, "workspaces");
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void LinkToARepositoryWithoutWorkspaceCreatesAGluonWorkspaceAndDownloadsTheItem()
        {
            // A second repository on the same server gets one file through the server API
            // directly, so no workspace knows about it.
            RepositorySpec docs = Plastic.API.CreateRepository(mWk.RepSpec.Server, "docs").GetRepSpec();
            RepositoryData repository = RepositoryServer.Get().GetRepository(docs.Server, docs.Name);
            repository.Checkin(repository.GetBranch(RepositoryData.MAIN_BRANCH), "guide", "bob",
                new Dictionary<string, RevisionInfo>(),
                new Dictionary<string, byte[]> { { "/manual/guide.md", Encoding.UTF8.GetBytes("# guide") } });

            // The target path lies under mRoot although nothing exists there yet.
            CallRecorder window = ProcessLink(GetFilePlasticLink.From(
                mRoot, docs, "1", Path.Combine(mRoot, "manual", "guide.md")));

            // The new workspace sits in a folder named after the repository.
            WorkspaceInfo created = Plastic.API.GetWorkspaceFromPath(Path.Combine(mRoot, "docs"));
            string guide = Path.Combine(created.ClientPath, "manual", "guide.md");
            Assert.Equal("# guide", File.ReadAllText(guide));
            Assert.True(Plastic.API.IsGluonWorkspace(created));
            // FocusWorkspaceExplorerPath gets the downloaded local path and the same "1" that was
            // passed to From.
            Assert.Equal(new object[] { guide, "1" }, Assert.Single(window.CallsTo("FocusWorkspaceExplorerPath")));
        }

        [Fact]
        public void AWorkspaceThatHasTheItemOnDiskIsOpenedWithoutDownloading()
        {
            mWk.CheckinFiles("a.txt=alpha");
            // The local edit stays pending; a download would overwrite it, which the next
            // assertions rule out.
            mWk.Write("a.txt", "alpha changed");

            CallRecorder window = ProcessLink(GetFilePlasticLink.From(
                mWk.Info.ClientPath, mWk.RepSpec, "1", mWk.GetPath("a.txt")));

            Assert.Equal("alpha changed", mWk.Read("a.txt"));
            Assert.Equal(new object[] { mWk.GetPath("a.txt"), "1" },
                Assert.Single(window.CallsTo("FocusWorkspaceExplorerPath")));
            Assert.False(Directory.Exists(mRoot));
        }

        /// <summary>
        /// Wires a recorded workspace window into a fake launcher and runs the link, then returns
        /// the window's recorder so a test can read its calls.
        /// </summary>
        CallRecorder ProcessLink(string link)
        {
            CallRecorder window;
            ProcessFilePlasticLink.WorkspaceWindow workspaceWindow = new ProcessFilePlasticLink.WorkspaceWindow();
            workspaceWindow.UpdateProgressPanel = Fake<IUpdateProgress>.Create();
            workspaceWindow.ProgressControls = new RecordingProgressControls();
            workspaceWindow.GuiMessage = new RecordingGuiMessage { ThrowOnError = true };
            workspaceWindow.IWorkspaceWindow = CallRecorder.Create<ProcessFilePlasticLink.IWorkspaceWindow>(out window);

            CallRecorder launcher;
            ProcessFilePlasticLink.ILaunchWorkspaceWindow launch =
                CallRecorder.Create<ProcessFilePlasticLink.ILaunchWorkspaceWindow>(out launcher);
            // The launcher answers ForWkInfo with the prepared window, so every call on the window
            // reaches the recorder.
            launcher.Answers["ForWkInfo"] = workspaceWindow;

            // ThrowOnError makes any error message fail the test instead of passing unnoticed.
            ProcessFilePlasticLink.ProcessLink(link, new RecordingProgressControls(),
                new RecordingGuiMessage { ThrowOnError = true }, launch, mRoot);
            return window;
        }

        readonly TestWorkspace mWk;
        readonly string mRoot;
    }
}
