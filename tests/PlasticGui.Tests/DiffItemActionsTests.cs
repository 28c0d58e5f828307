/*
 * Covers the actions offered on diff items: saving changeset and branch comments, validating a
 * restore path, reverting and undeleting diffs into the workspace, opening a diffed revision and
 * copying a moved item's path. Repository history is written directly through the in-process
 * RepositoryServer. CheckinFile builds each new changeset on the current tree of main, and
 * GetDiffs turns the differences between two changesets at one path into the ClientDiffInfo items
 * these actions take. Recorders stand in for windows, dialogs and progress controls so the tests
 * can count and inspect their calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Diff;
using Xunit;

namespace PlasticGui.Tests
{
    public class DiffItemActionsTests : RepositoryTest
    {
        [Fact]
        public void ChangesetAndBranchCommentsAreSavedOnTheServer()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            // The changeset starts with the comment "old", which SaveComments must overwrite on
            // the server.
            ChangesetInfo changeset = repository.Checkin(repository.GetBranch("/main"), "old", Environment.UserName,
                new Dictionary<string, RevisionInfo>(), new Dictionary<string, byte[]> { { "/", null } });
            CallRecorder listener;

            CommentsPanelOperations.SaveComments(mRepSpec, changeset,
                CallRecorder.Create<CommentsPanelOperations.IUpdateCommentListener>(out listener), "new comment");
            // The second save passes the same recorder, cast through object, so both saves report
            // to one listener and the count below is two.
            CommentsPanelOperations.SaveComments(mRepSpec, repository.GetBranch("/main"),
                (CommentsPanelOperations.IUpdateCommentListener)(object)listener, "branch comment");

            Assert.Equal("new comment", repository.GetChangeset(changeset.ChangesetId).Comment);
            Assert.Equal("branch comment", repository.GetBranch("/main").Comment);
            Assert.Equal(2, listener.CallsTo("CommentUpdated").Count);
        }

        /// <summary>
        /// Each case is a path the validation refuses, paired with the message it must show: a file
        /// outside the workspace, a path that already exists, and a file whose parent folder is
        /// missing.
        /// </summary>
        [Theory]
        [InlineData("outside", PlasticLocalization.Name.EnterValidRestorePath)]
        [InlineData("existing", PlasticLocalization.Name.RestorePathShouldNotExist)]
        [InlineData("missing/parent/file.cs", PlasticLocalization.Name.RestorePathParentShouldExist)]
        public void RestorePathMustBeANewPathInsideTheWorkspace(string path, PlasticLocalization.Name error)
        {
            // Creates the folder that the existing case points at; the other cases do not depend
            // on it.
            Directory.CreateDirectory(Path.Combine(mWkInfo.ClientPath, "existing"));
            string restorePath = path == "outside" ?
                Path.Combine(mTempFolder, "file.cs") : Path.Combine(mWkInfo.ClientPath, path);
            CallRecorder progress;
            CallRecorder dialog;

            GetRestorePathValidation.Validation(mWkInfo.ClientPath, new GetRestorePathData(restorePath),
                CallRecorder.Create<IPlasticDialogCloser>(out dialog), CallRecorder.Create<IProgressControls>(out progress));

            // There must be exactly one ShowError with the localized message, and the dialog must
            // stay open.
            Assert.Equal(PlasticLocalization.GetString(error), Assert.Single(progress.CallsTo("ShowError"))[0]);
            Assert.Empty(dialog.CallsTo("CloseDialog"));
        }

        [Fact]
        public void ValidRestorePathClosesTheDialog()
        {
            CallRecorder dialog;

            // A new file directly under the workspace root has an existing parent and a free path,
            // so the dialog closes once.
            GetRestorePathValidation.Validation(mWkInfo.ClientPath,
                new GetRestorePathData(Path.Combine(mWkInfo.ClientPath, "file.cs")),
                CallRecorder.Create<IPlasticDialogCloser>(out dialog), CallRecorder.Create<IProgressControls>(out _));

            Assert.Single(dialog.CallsTo("CloseDialog"));
        }

        [Fact]
        public void RevertingAChangedDiffPutsItsBaseRevisionInTheWorkspace()
        {
            long first = CheckinFile("/a.txt", "old");
            long second = CheckinFile("/a.txt", "new");
            // The workspace is marked as loaded at the second changeset and given its content on
            // disk, so the revert has something to replace.
            WorkspaceContent.SetLoadedChangeset(mWkInfo, second);
            File.WriteAllText(Path.Combine(mWkInfo.ClientPath, "a.txt"), "new");
            CallRecorder window;
            bool ended = false;

            // Reverting the diff from first to second puts back first's "old" content; the end
            // callback must run and the window must refresh twice.
            RevertClientDiffsOperation.RevertChanges(mWkInfo, GetDiffs(first, second, "/a.txt"),
                CallRecorder.Create<IWorkspaceWindow>(out window), new RecordingProgressControls(), mGuiMessage,
                null, null, () => ended = true);

            Assert.Equal("old", File.ReadAllText(Path.Combine(mWkInfo.ClientPath, "a.txt")));
            Assert.True(ended);
            Assert.Equal(2, window.CallsTo("RefreshView").Count);
        }

        [Fact]
        public void UndeletingADeletedDiffRestoresItsLastContent()
        {
            CheckinFile("/a.txt", "alpha");
            long first = CheckinFile("/b.txt", "beta");
            // Null content takes /b.txt out of main's tree, so the diff between first and second
            // is a deletion.
            long second = CheckinFile("/b.txt", null);
            CallRecorder dialog;

            UndeleteClientDiffsOperation.Undelete(mWkInfo, GetDiffs(first, second, "/b.txt"), null,
                new RecordingProgressControls(), CallRecorder.Create<UndeleteClientDiffsOperation.IGetRestorePathDialog>(
                    out dialog), mGuiMessage, null, null, null);

            Assert.Equal("beta", File.ReadAllText(Path.Combine(mWkInfo.ClientPath, "b.txt")));
            // The path is free, so the content is restored there without asking the dialog for
            // another path.
            Assert.Empty(dialog.CallsTo("GetRestorePath"));
        }

        [Fact]
        public void UndeleteOnAUsedPathAsksForAnotherOne()
        {
            long first = CheckinFile("/b.txt", "beta");
            long second = CheckinFile("/b.txt", null);
            string usedPath = Path.Combine(mWkInfo.ClientPath, "b.txt");
            // A private file now occupies the path of the deleted item.
            File.WriteAllText(usedPath, "private");
            CallRecorder dialog;
            UndeleteClientDiffsOperation.IGetRestorePathDialog restorePathDialog =
                CallRecorder.Create<UndeleteClientDiffsOperation.IGetRestorePathDialog>(out dialog);
            // The dialog is answered with Cancel, so nothing is restored and the private file
            // keeps its content.
            dialog.Answers["GetRestorePath"] = new GetRestorePathData(null, GetRestorePathData.ResultType.Cancel);

            UndeleteClientDiffsOperation.Undelete(mWkInfo, GetDiffs(first, second, "/b.txt"), null,
                new RecordingProgressControls(), restorePathDialog, mGuiMessage, null, null, null);

            // The third argument of the dialog call is the explanation that the path is already in
            // use.
            Assert.Equal(PlasticLocalization.GetString(
                PlasticLocalization.Name.EnterRestorePathFormIsPathAlreadyUsedExplanation),
                Assert.Single(dialog.CallsTo("GetRestorePath"))[2]);
            Assert.Equal("private", File.ReadAllText(usedPath));
            // For docs/b.txt the proposed alternative is b_2.txt in the workspace root, as this
            // assertion expects.
            Assert.Equal(Path.Combine(mWkInfo.ClientPath, "b_2.txt"),
                GetProposedRestorePath.For(Path.Combine(mWkInfo.ClientPath, "docs", "b.txt")));
        }

        [Fact]
        public void OpeningTheRevisionOfADiffDownloadsItToATempFileNamedAfterItsChangeset()
        {
            // A random name keeps the downloaded temp file from clashing with files from other
            // runs.
            string name = "open" + Guid.NewGuid().ToString("N");
            long first = CheckinFile("/a.txt", "alpha");
            long second = CheckinFile("/" + name + ".txt", "opened");
            PlasticGui.WorkspaceWindow.Items.OpenOperation.IsUnitTesting = true;

            PlasticGui.WorkspaceWindow.Merge.OpenRevision.ForDifference(mRepSpec,
                GetDiffs(first, second, "/" + name + ".txt")[0].DiffWithMount.Difference);

            // The download is named after the file, an underscore and the changeset id, kept in
            // the system temp folder; for example, /openX.txt at changeset 3 becomes openX_3.txt.
            string downloaded = Path.Combine(Path.GetTempPath(), name + "_" + second + ".txt");
            Assert.Equal("opened", File.ReadAllText(downloaded));
            File.Delete(downloaded);
        }

        [Fact]
        public void CopyingThePathOfAMovedItemShownInTheListGivesItsPath()
        {
            // A diff moved from /a.txt to /docs/b.txt whose Path is the destination.
            ClientDiffInfo moved = new ClientDiffInfo(null, new DiffWithMount(null,
                new Codice.CM.Common.Merge.DiffMoved { Path = "/docs/b.txt", SrcPath = "/a.txt", DstPath = "/docs/b.txt" }));
            string shown = moved.GetPathString();

            // The list gives the destination path joined to the workspace root, and GetPathString
            // must be the same before and after, so building the list leaves the item's shown text
            // alone.
            Assert.Equal(Path.Combine(mWkInfo.ClientPath, "docs", "b.txt"), GetFilePathList.FromClientDiffInfos(
                new List<ClientDiffInfo> { moved }, false, mWkInfo.ClientPath));
            Assert.Equal(shown, moved.GetPathString());
        }

        /// <summary>
        /// Lists the differences between two changesets, keeps only those at the given path, and
        /// wraps each with its mount as a ClientDiffInfo.
        /// </summary>
        List<ClientDiffInfo> GetDiffs(long first, long second, string path)
        {
            return Plastic.API.GetChangesetsDifferences(Plastic.API.GetRepositoryInfo(mRepSpec), first, second)
                .FindAll(diff => diff.Diff.Path == path)
                .ConvertAll(diff => new ClientDiffInfo(null, new DiffWithMount(diff.Mount, diff.Diff)));
        }

        /// <summary>
        /// Checks in on main over its current tree: null content removes the path from the tree,
        /// which makes a deletion, and any other text is stored as UTF-8 bytes. Returns the new
        /// changeset id.
        /// </summary>
        long CheckinFile(string path, string content)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            BranchInfo main = repository.GetBranch("/main");
            Dictionary<string, RevisionInfo> tree = repository.GetTree(main.Changeset).GetRevisionsByPath();
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]> { { "/", null } };

            if (content == null)
                tree.Remove(path);
            else
                contents[path] = System.Text.Encoding.UTF8.GetBytes(content);

            return repository.Checkin(main, "test data", Environment.UserName, tree, contents).ChangesetId;
        }
    }
}
