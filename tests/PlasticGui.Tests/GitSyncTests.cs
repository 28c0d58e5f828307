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
            Git("config", "receive.denyCurrentBranch", "updateInstead");

            StatusContainer status = Sync(mGit);
            Assert.Equal("Receiving references... OK | Importing... 1/1", GetSyncProgress.DetailsString(status.GetUpdates()));
            BranchInfo main = Plastic.API.GetMainBranch(mWk.RepSpec);
            Assert.Equal("first", Plastic.API.GetChangesetInfoFromId(mWk.RepSpec, main.Changeset).Comment);

            CheckinOnMain("/b.txt", "two");
            status = Sync(mGit);

            Assert.Equal(SyncStatus.Finished, status.Status);
            Assert.Equal("Receiving references... OK | Exporting... 1/1 | Uploading... OK",
                GetSyncProgress.DetailsString(status.GetUpdates()));
            Assert.Equal("two", Git("show", "master:b.txt"));
            Assert.Equal("one", Git("show", "master:a.txt"));
        }

        [Fact]
        public void PushRejectedByGitListsTheReferencesAndBothSidesChangedIsAConflict()
        {
            Sync(mGit);
            CheckinOnMain("/b.txt", "two");

            StatusContainer status = Sync(mGit);
            Assert.True(status.Result.PushResult.AllReferencesRejected);
            Assert.StartsWith("The Git repository rejected every reference:" + Environment.NewLine +
                "- refs/heads/master -> [remote rejected]", GetSyncProgress.AllRefsRejectedMessage(status.Result.PushResult));

            Git("commit", "-q", "--allow-empty", "-m", "git side");
            Assert.Equal(SyncStatus.Conflict, Sync(mGit).Status);
        }

        [Fact]
        public void GitRepositoryIsNeeded()
        {
            RecordingProgressControls progress = new RecordingProgressControls();
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(mWk.RepSpec);

            Assert.False(GitSyncDataValidation.Validate(
                new GitSyncData(repInfo, HashAlgorithmType.Sha256, string.Empty, "ann", "secret"), progress));
            Assert.Equal("The Git repository URL cannot be empty.", Assert.Single(progress.Errors));
            Assert.NotNull(Sync(Path.Combine(mWk.TempFolder, "missing")).Exception);
        }

        StatusContainer Sync(string url)
        {
            GitSyncData data = new GitSyncData(
                Plastic.API.GetRepositoryInfo(mWk.RepSpec), HashAlgorithmType.Sha256, url, null, null);
            SyncSettings settings = new SyncSettings();
            settings.SetRepositoryFromString(data.GitUrl);

            SyncRunner runner = new SyncRunner(data.RepositoryInfo, data.HashAlgorithmType, settings);
            runner.Sync();
            return runner.StatusContainer;
        }

        void CheckinOnMain(string path, string text)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mWk.RepSpec.Server, mWk.RepSpec.Name);
            BranchInfo main = repository.GetBranch(RepositoryData.MAIN_BRANCH);
            repository.Checkin(main, "from plastic", "bob",
                new Dictionary<string, RevisionInfo>(repository.GetTree(main.Changeset).GetRevisionsByPath()),
                new Dictionary<string, byte[]> { { path, Encoding.UTF8.GetBytes(text) } });
        }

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
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        readonly TestWorkspace mWk;
        readonly string mGit;
    }
}
