/*
 * Checks BranchCreationValidation.AsyncValidation against a repository created fresh for each test
 * under a unique server name. A free name closes the dialog. An empty or taken name is reported
 * through the progress controls and leaves the dialog open. A repository that does not exist sends
 * the failure to the GuiMessage errors. Dispose clears the static API and message handler that the
 * constructor set.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, which matters because Plastic.API and
    /// GuiMessage are static.
    /// </summary>
    [Collection("PlasticAPI")]
    public class BranchCreationValidationTests : IDisposable
    {
        public BranchCreationValidationTests()
        {
            Plastic.API = new PlasticAPI();
            GuiMessage.Initialize(mGuiMessage);

            // A new GUID in the server name keeps each test's repository apart from the others.
            mRepSpec = Plastic.API.CreateRepository(
                "server-" + Guid.NewGuid().ToString("N") + ":8087", "game").GetRepSpec();
            mMain = Plastic.API.GetMainBranch(mRepSpec);
        }

        public void Dispose()
        {
            Plastic.API = null;
            GuiMessage.Initialize(null);
        }

        [Fact]
        public void NewBranchNameClosesTheDialogAndAnEmptyOrTakenOneIsShownAsAnError()
        {
            Plastic.API.CreateChildBranch(mRepSpec, mMain, "task001", string.Empty);

            Validate(mRepSpec, string.Empty);
            Validate(mRepSpec, "task001");
            Assert.False(mDialog.Closed);
            // One error per rejected name, the empty one first, so the second error names the
            // taken branch.
            Assert.Equal(2, mProgress.Errors.Count);
            Assert.Contains("task001", mProgress.Errors[1]);

            Validate(mRepSpec, "task002");
            Assert.True(mDialog.Closed);
            // Still two errors: the accepted name added none.
            Assert.Equal(2, mProgress.Errors.Count);
        }

        [Fact]
        public void FailureOfTheServerReachesTheExceptionsHandler()
        {
            // A spec for a repository that was never created on this server.
            RepositorySpec missing = RepositorySpec.BuildFromNameAndResolvedServer(
                "missing", mRepSpec.Server);

            Validate(missing, "task001");

            Assert.False(mDialog.Closed);
            // The failure must not leave the progress controls showing work in progress.
            Assert.False(mProgress.InProgress);
            Assert.Contains("missing", Assert.Single(mGuiMessage.Errors));
        }

        void Validate(RepositorySpec repSpec, string branchName)
        {
            BranchCreationData data = new BranchCreationData(
                repSpec, mMain, mMain.Changeset, branchName, string.Empty, null, false);

            BranchCreationValidation.AsyncValidation(data, mDialog, mProgress);
        }

        readonly RepositorySpec mRepSpec;
        readonly BranchInfo mMain;
        readonly RecordingDialogCloser mDialog = new RecordingDialogCloser();
        readonly RecordingProgressControls mProgress = new RecordingProgressControls();
        readonly RecordingGuiMessage mGuiMessage = new RecordingGuiMessage();
    }
}
