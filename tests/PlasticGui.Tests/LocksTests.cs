using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Locks;
using PlasticGui.WorkspaceWindow.QueryViews;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class LocksTests : IDisposable
    {
        public LocksTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "locks-" + Guid.NewGuid().ToString("N"));
            string configFolder = Path.Combine(mTempFolder, "config");
            Directory.CreateDirectory(configFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", configFolder);
            File.WriteAllLines(Path.Combine(configFolder, "lock.conf"), new[] { "rep:game", "*.psd" });
            GuiMessage.Initialize(mGuiMessage);

            Plastic.API = new PlasticAPI();
            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = Plastic.API.CreateRepository(server, "game").GetRepSpec();
            mWkInfo = Plastic.API.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void CheckoutLocksTheMatchingFilesAndTheViewRemovesThem()
        {
            Plastic.API.Checkout(mWkInfo, new[] { NewFile("art.psd"), NewFile("code.cs") });

            View view = new View();
            new FillLocksTable(view, view).FillTable(mRepSpec, view, mProgress);

            LockInfo lockInfo = Assert.Single(view.Locks.GetLocks());
            Assert.True(view.ContentShown);
            Assert.Equal("/art.psd", LockInfoView.GetColumnText(
                mRepSpec, lockInfo, PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn)));
            Assert.Equal("/main", LockInfoView.GetColumnText(
                mRepSpec, lockInfo, PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn)));
            Assert.Equal(LockMenuOperations.Remove, LockMenuUpdater.GetAvailableMenuOperations(
                new List<LockInfo.LockStatus> { lockInfo.Status }));

            LockOperations.RemoveLocks(mRepSpec, view.Locks.GetLocks(), view, null, mProgress, null);

            Assert.True(view.Refreshed);
            Assert.Empty(Plastic.API.ListLocks(mRepSpec));
        }

        [Fact]
        public void LockRulesApplyToTheirRepositoryOnly()
        {
            RepositorySpec engine = Plastic.API.CreateRepository(mRepSpec.Server, "engine").GetRepSpec();
            WorkspaceInfo engineWk = Plastic.API.CreateWorkspace(
                Path.Combine(mTempFolder, "engine"), "engine", engine.ToString());
            string engineFile = Path.Combine(engineWk.ClientPath, "art.psd");
            File.WriteAllText(engineFile, "psd");

            Plastic.API.Checkout(engineWk, new[] { engineFile });

            Assert.Empty(Plastic.API.ListLocks(engine));
        }

        [Fact]
        public void LocksListFiltersByItemAndSortsByDate()
        {
            Plastic.API.Checkout(mWkInfo, new[] { NewFile("b.psd") });
            Plastic.API.Checkout(mWkInfo, new[] { NewFile("a.psd") });

            LockInfoList list = new LockInfoList(mRepSpec, Plastic.API.ListLocks(mRepSpec));
            list.Sort(PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn), false);
            Assert.Equal(new[] { "/a.psd", "/b.psd" }, list.GetLocks().ConvertAll(l => l.CmPath));

            list.Filter(new Filter("b.psd"));
            Assert.Equal("/b.psd", Assert.Single(list.GetLocks()).CmPath);
        }

        string NewFile(string name)
        {
            string path = Path.Combine(mWkInfo.ClientPath, name);
            File.WriteAllText(path, name);
            return path;
        }

        class View :
            IGetFilter,
            FillLocksTable.IShowContentView,
            FillLocksTable.ILocksList,
            IRefreshableView
        {
            internal LockInfoList Locks;
            internal bool ContentShown;
            internal bool Refreshed;

            public Filter Get() { return new Filter(string.Empty); }
            public void Clear() { }

            public void ShowEmptyStatePanel(string explanationText) { ContentShown = false; }
            public void ShowErrorPanel(string errorText) { throw new InvalidOperationException(errorText); }
            public void ShowContentPanel() { ContentShown = true; }

            public void Fill(LockInfoList lockInfoList, Filter filter) { Locks = lockInfoList; }

            public void Refresh() { Refreshed = true; }
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
        readonly RecordingProgressControls mProgress = new RecordingProgressControls();
        readonly RecordingGuiMessage mGuiMessage = new RecordingGuiMessage { Answer = true, ThrowOnError = true };
    }
}
