/*
 * Checks that the changeset diff for a repointed xlink shows the xlink's old and new targets. A
 * second repository "lib" gets a first changeset, and an xlink "ext" to it is checked in. Then lib
 * gets a second changeset, and the xlink is edited to point to it and checked in again. The
 * differences of that last changeset pass through the diff-view set calculation and the viewer
 * data provider. The left and right temporary files must describe the first and second targets.
 * Each test creates its own TestWorkspace and disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.CM.Server;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.Items;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class XlinkDiffTests : IDisposable
    {
        public XlinkDiffTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void ChangesetDiffWindowShowsTheOldAndNewTargetOfARepointedXlink()
        {
            // Creates lib on the same server as the workspace's repository.
            RepositorySpec libSpec = mWk.Api.CreateRepository(mWk.RepSpec.Server, "lib").GetRepSpec();
            RepositoryData lib = RepositoryServer.Get().GetRepository(libSpec.Server, "lib");
            BranchInfo main = lib.GetBranch("/main");
            long first = lib.Checkin(main, "v1", Environment.UserName, lib.GetTree(main.Changeset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { "/lib.h", new byte[] { 1 } } }).ChangesetId;
            XLinkCmdImpl.XlinkParams xlinkParams = new XLinkCmdImpl.XlinkParams();
            xlinkParams.path = mWk.GetPath("ext");
            xlinkParams.repSpec = libSpec;
            xlinkParams.changesetId = first;
            XlinkOperations.CreateXlink(Fake<IWorkspaceWindow>.Create(), Fake<IItemsRefreshableView>.Create(), xlinkParams, null);
            mWk.Api.CheckinPendingChanges(mWk.Info, "xlink");
            // Checks in v2 with no file changes only to get a new changeset id, which becomes the
            // xlink's new target.
            xlinkParams.changesetId = lib.Checkin(main, "v2", Environment.UserName,
                lib.GetTree(main.Changeset).GetRevisionsByPath(), new Dictionary<string, byte[]>()).ChangesetId;
            XlinkOperations.EditXlink(Fake<IWorkspaceWindow>.Create(), Fake<IItemsRefreshableView>.Create(), xlinkParams, null);
            ChangesetInfo changeset = mWk.Api.GetChangesetInfoFromId(
                mWk.Info, mWk.Api.CheckinPendingChanges(mWk.Info, "repointed"));

            List<ClientDiff> diffs = ((IGetDifferences)new GetDifferences()).ForChangeset(mWk.RepSpec, changeset);
            DiffViewDifferencesSet set = null;
            // The callback stores the computed set in the local variable that the assertions below
            // read.
            new CalculateDiffViewDifferencesSet(mWk.Info, new BranchResolver()).ForClientDiffs(
                diffs, null, false, false, (clientDiffs, result, fromToggle) => set = result);
            // The repointed xlink must be the only changed entry.
            DiffViewEntry xlink = Assert.Single(set.Changed);
            DiffViewerData data = new DiffViewerDataProvider(
                mWk.Info, new DiffViewManager(), new BranchResolver(), null).GetDiffViewerInfo(xlink, false);

            Assert.Equal(DiffViewerType.XlinkDiff, GetDiffViewerType.From(xlink, null));
            // Each side's file holds the repository and changeset it targets: the first changeset
            // on the left, the new one on the right.
            Assert.Equal(new[] { "Repository: " + libSpec + "\nChangeset: " + first + "\n",
                "Repository: " + libSpec + "\nChangeset: " + xlinkParams.changesetId + "\n" },
                new[] { File.ReadAllText(data.Left.File), File.ReadAllText(data.Right.File) });
        }

        readonly TestWorkspace mWk;
    }
}
