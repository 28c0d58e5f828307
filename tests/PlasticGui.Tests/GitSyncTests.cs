/*
 * Runs the Git sync through SyncWithProgress against a local Git repository made in the test
 * folder. The constructor gives that repository one commit on master with a.txt. Sync runs one
 * sync with a recorded workspace window and returns the last ProgressData passed to
 * RefreshProgress, so tests can read phase details, warnings and the exception flag. The tests
 * cover a first pull, a push, a rejected push, a conflict where both sides changed, and validation
 * of a missing URL or repository. Git runs the git command line with a fixed author identity so
 * commits don't depend on the machine's settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using Codice.Client.BaseCommands.Sync;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Foreign;
using Codice.Utils;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Replication.GitSync;
using Xunit;

namespace PlasticGui.Tests
{
    // The Git sync as SyncWithProgress drives it, against a Git repository made in the test.
    [Collection("ConfigFolder")]
    public class GitSyncTests : IDisposable
    {
        public GitSyncTests()
        {
            mWk = new TestWorkspace();
            mGit = Path.Combine(mWk.TempFolder, "git");
            Directory.CreateDirectory(mGit);
            // Naming the branch makes refs/heads/master a known reference for the assertions.
            Git("init", "-q", "-b", "master");
            File.WriteAllText(Path.Combine(mGit, "a.txt"), "one");
            Git("add", "-A");
            Git("commit", "-q", "-m", "first");
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void SyncPullsTheCommitsAndPushesTheChangesetsShowingItsPhases()
        {
            // Lets a push update the checked-out branch of this non-bare repository and its
            // working tree; without it Git refuses the push, which the rejection test relies on.
            Git("config", "receive.denyCurrentBranch", "updateInstead");

            CallRecorder window;
            // The first sync only imports the single Git commit; the phase details are joined with
            // " | ".
            Assert.Equal("Receiving references... OK | Importing... 1/1", Sync(mGit, out window).Details);
            Assert.Single(window.CallsTo("EndProgress"));
            // Keeps only the first argument of each RefreshView call, which is the refreshed view.
            Assert.Contains(ViewType.BranchExplorerView, window.CallsTo("RefreshView").ConvertAll(args => args[0]));
            BranchInfo main = Plastic.API.GetMainBranch(mWk.RepSpec);
            Assert.Equal("first", Plastic.API.GetChangesetInfoFromId(mWk.RepSpec, main.Changeset).Comment);

            CheckinOnMain("/b.txt", "two");
            ProgressData progress = Sync(mGit, out window);

            Assert.Equal("Receiving references... OK | Exporting... 1/1 | Uploading... OK", progress.Details);
            // One value per phase, in the order of the details: 100, 0 and 100.
            Assert.Equal(new double[] { 100, 0, 100 }, progress.PhasesProgressValues);
            Assert.Single(window.CallsTo("EndProgress"));
            // "git show master:path" prints the file at the branch tip, so b.txt was pushed and
            // a.txt kept its content.
            Assert.Equal("two", Git("show", "master:b.txt"));
            Assert.Equal("one", Git("show", "master:a.txt"));
        }

        [Fact]
        public void PushRejectedByGitListsTheReferencesAndBothSidesChangedIsAConflict()
        {
            CallRecorder window;
            // This first sync imports the commit; the push that follows targets the checked-out
            // branch without updateInstead and is refused.
            Sync(mGit, out window);
            CheckinOnMain("/b.txt", "two");

            Assert.StartsWith("The Git repository rejected every reference:" + Environment.NewLine +
                "- refs/heads/master -> [remote rejected]", Sync(mGit, out window).WarningMessage);
            // A sync that ends with a warning doesn't call EndProgress.
            Assert.Empty(window.CallsTo("EndProgress"));

            // A new Git commit while the Plastic changeset is still unpushed means both sides
            // changed, which is reported as a conflict.
            Git("commit", "-q", "--allow-empty", "-m", "git side");
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.SyncStatusConflict),
                Sync(mGit, out window).WarningMessage);
        }

        [Fact]
        public void GitRepositoryIsNeeded()
        {
            RecordingProgressControls progress = new RecordingProgressControls();
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(mWk.RepSpec);

            // An empty URL fails validation and the reason is reported through the progress
            // controls.
            Assert.False(GitSyncDataValidation.Validate(
                new GitSyncData(repInfo, HashAlgorithmType.Sha256, string.Empty, "ann", "secret"), progress));
            Assert.Equal("The Git repository URL cannot be empty.", Assert.Single(progress.Errors));

            CallRecorder window;
            // A path with no repository sets the exception flag, and EndProgress isn't called.
            Assert.True(Sync(Path.Combine(mWk.TempFolder, "missing"), out window).HasExceptionOccurred);
            Assert.Empty(window.CallsTo("EndProgress"));
        }

        ProgressData Sync(string url, out CallRecorder window)
        {
            GitSyncData data = new GitSyncData(
                Plastic.API.GetRepositoryInfo(mWk.RepSpec), HashAlgorithmType.Sha256, url, null, null);

            SyncWithProgress.Run(CallRecorder.Create<IWorkspaceWindow>(out window),
                Fake<IProgressOperation>.Create(), null, null, data);

            // The last RefreshProgress call carries the final state; indexing fails if none was
            // made.
            List<object[]> refreshes = window.CallsTo("RefreshProgress");
            return (ProgressData)refreshes[refreshes.Count - 1][0];
        }

        void CheckinOnMain(string path, string text)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mWk.RepSpec.Server, mWk.RepSpec.Name);
            BranchInfo main = repository.GetBranch(RepositoryData.MAIN_BRANCH);
            // The head tree is copied so the new changeset keeps every other path.
            repository.Checkin(main, "from plastic", "bob",
                new Dictionary<string, RevisionInfo>(repository.GetTree(main.Changeset).GetRevisionsByPath()),
                new Dictionary<string, byte[]> { { path, Encoding.UTF8.GetBytes(text) } });
        }

        /// <summary>
        /// ArgumentList passes each argument as is, with no quoting; the return value is git's
        /// standard output.
        /// </summary>
        string Git(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("git");
            info.ArgumentList.Add("-C");
            info.ArgumentList.Add(mGit);
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            info.RedirectStandardOutput = true;
            info.Environment["GIT_AUTHOR_NAME"] = info.Environment["GIT_COMMITTER_NAME"] = "ann";
            info.Environment["GIT_AUTHOR_EMAIL"] = info.Environment["GIT_COMMITTER_EMAIL"] = "ann@example.com";

            using (Process process = Process.Start(info))
            {
                // Reading the output before WaitForExit keeps git from blocking on a full output
                // pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        readonly TestWorkspace mWk;
        readonly string mGit;
    }
}
