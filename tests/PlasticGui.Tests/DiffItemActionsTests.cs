using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow.Diff;
using Xunit;

namespace PlasticGui.Tests
{
    public class DiffItemActionsTests : RepositoryTest
    {
        [Fact]
        public void ChangesetCommentIsSavedOnTheServer()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            ChangesetInfo changeset = repository.Checkin(repository.GetBranch("/main"), "old", Environment.UserName,
                new Dictionary<string, RevisionInfo>(), new Dictionary<string, byte[]> { { "/", null } });
            CallRecorder listener;

            CommentsPanelOperations.SaveComments(mRepSpec, changeset,
                CallRecorder.Create<CommentsPanelOperations.IUpdateCommentListener>(out listener), "new comment");

            Assert.Equal("new comment", repository.GetChangeset(changeset.ChangesetId).Comment);
            Assert.Single(listener.CallsTo("CommentUpdated"));
        }

        [Theory]
        [InlineData("outside", PlasticLocalization.Name.EnterValidRestorePath)]
        [InlineData("existing", PlasticLocalization.Name.RestorePathShouldNotExist)]
        [InlineData("missing/parent/file.cs", PlasticLocalization.Name.RestorePathParentShouldExist)]
        public void RestorePathMustBeANewPathInsideTheWorkspace(string path, PlasticLocalization.Name error)
        {
            Directory.CreateDirectory(Path.Combine(mWkInfo.ClientPath, "existing"));
            string restorePath = path == "outside" ?
                Path.Combine(mTempFolder, "file.cs") : Path.Combine(mWkInfo.ClientPath, path);
            CallRecorder progress;
            CallRecorder dialog;

            GetRestorePathValidation.Validation(mWkInfo.ClientPath, new GetRestorePathData(restorePath),
                CallRecorder.Create<IPlasticDialogCloser>(out dialog), CallRecorder.Create<IProgressControls>(out progress));

            Assert.Equal(PlasticLocalization.GetString(error), Assert.Single(progress.CallsTo("ShowError"))[0]);
            Assert.Empty(dialog.CallsTo("CloseDialog"));
        }

        [Fact]
        public void ValidRestorePathClosesTheDialog()
        {
            CallRecorder dialog;

            GetRestorePathValidation.Validation(mWkInfo.ClientPath,
                new GetRestorePathData(Path.Combine(mWkInfo.ClientPath, "file.cs")),
                CallRecorder.Create<IPlasticDialogCloser>(out dialog), CallRecorder.Create<IProgressControls>(out _));

            Assert.Single(dialog.CallsTo("CloseDialog"));
        }
    }
}
