// Stand-in for SyncRunner of the client core (Codice.Client.BaseCommands.Sync): syncs a repository of the
// in-process store with a Git repository through the machine's git. Pull brings the first-parent commits of
// every Git branch in as changesets (master or main is /main, any other branch b is /main/b); push writes
// the changesets Git lacks as commits and pushes them. Which commit is which changeset is kept in
// gitsync-<repository guid>.conf of the configuration folder. A branch changed on both sides is a conflict.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Foreign;
using Codice.Utils;

namespace Codice.Client.BaseCommands.Sync
{
    /// <summary>
    /// Sync clones the remote without checkout into a new temporary folder, deleted afterwards,
    /// loads the commit-changeset pairs, pulls each remote branch, the Git main one first, then
    /// pushes; an exception is stored in StatusContainer.Exception, not thrown. Pull skips paired
    /// commits and marks a conflict when the branch head is not the changeset of the first new
    /// commit's first parent (0 for a root commit). Push rebuilds each unpaired changeset of a
    /// branch without conflict as a whole tree of 100644 files chained onto its parent's commit,
    /// and pairs only commits reachable from refs the remote did not reject.
    /// </summary>
    public class SyncRunner
    {
        public readonly StatusContainer StatusContainer = new StatusContainer();

        public SyncRunner(RepositoryInfo repInfo, HashAlgorithmType hashAlgorithmType, SyncSettings settings)
        {
            mRepInfo = repInfo;
            mSettings = settings;
            mMappingsFile = UserConfigFolder.GetConfigFile("gitsync-" + repInfo.GUID + ".conf");
        }

        public void Sync()
        {
            string clone = Path.Combine(Path.GetTempPath(), "gitsync-" + Guid.NewGuid().ToString("N"));
            try
            {
                RepositoryData repository = RepositoryServer.Get().GetRepository(mRepInfo.Server, mRepInfo.Name);
                LoadMappings();

                SyncPhase receiving = StatusContainer.StartPhase(PhaseIdentifier.ReceivingReferences, 0);
                GitProcess.Run(null, "clone", "--quiet", "--no-checkout", GetUrl(), clone);
                List<string> gitBranches = GitProcess.Run(clone, "for-each-ref",
                    "--format=%(refname:strip=3)", "refs/remotes/origin").Split('\n')
                    .Where(name => name != string.Empty && name != "HEAD").ToList();
                receiving.IsCompleted = true;

                string gitMain = gitBranches.Contains("master") || !gitBranches.Contains("main") ? "master" : "main";
                List<string> conflicts = new List<string>();

                StatusContainer.Status = SyncStatus.Pull;
                gitBranches = gitBranches.OrderBy(name => name != gitMain).ToList();
                foreach (string gitBranch in gitBranches)
                    Pull(repository, clone, gitBranch, gitBranch == gitMain ? MAIN : MAIN + "/" + gitBranch, conflicts);

                StatusContainer.Status = SyncStatus.Push;
                Push(repository, clone, gitMain, conflicts);

                StatusContainer.Status = conflicts.Count > 0 ? SyncStatus.Conflict : SyncStatus.Finished;
            }
            catch (Exception ex)
            {
                StatusContainer.Exception = ex;
            }
            finally
            {
                if (Directory.Exists(clone))
                    Directory.Delete(clone, true);
            }
        }

        void Pull(RepositoryData repository, string clone, string gitBranch, string branchName, List<string> conflicts)
        {
            List<string> commits = GitProcess.Run(clone, "rev-list", "--first-parent", "--reverse",
                "refs/remotes/origin/" + gitBranch).Split('\n')
                .Where(sha => sha != string.Empty && !mChangesetByCommit.ContainsKey(sha)).ToList();

            if (commits.Count == 0)
                return;

            string[] first = ReadCommit(clone, commits[0]);
            long expectedHead = first[0] == string.Empty ? 0 : GetChangesetId(repository, first[0]);
            BranchInfo branch = repository.FindBranch(branchName) ??
                repository.CreateBranch(branchName, expectedHead, string.Empty, first[1]);

            if (branch.Changeset != expectedHead)
            {
                conflicts.Add(branchName);
                return;
            }

            SyncPhase importing = StatusContainer.StartPhase(PhaseIdentifier.Importing, commits.Count);
            foreach (string sha in commits)
            {
                string[] commit = ReadCommit(clone, sha);
                Dictionary<string, RevisionInfo> tree = new Dictionary<string, RevisionInfo>(
                    repository.GetTree(branch.Changeset).GetRevisionsByPath());
                Dictionary<string, byte[]> contents = GetChangedContents(repository, clone, sha, tree);

                ChangesetInfo changeset = repository.Checkin(branch, commit[2].Trim(), commit[1], tree, contents);
                AddMapping(sha, changeset.GUID);
                importing.Current++;
            }
            importing.IsCompleted = true;
        }

        void Push(RepositoryData repository, string clone, string gitMain, List<string> conflicts)
        {
            List<string> refSpecs = new List<string>();
            Dictionary<string, string> exported = new Dictionary<string, string>();

            foreach (BranchInfo branch in repository.GetObjects("branch"))
            {
                List<ChangesetInfo> changesets = repository.GetBranchChangesets(branch.Id).FindAll(
                    cset => cset.ChangesetId != 0 && !mCommitByChangeset.ContainsKey(cset.GUID));

                if (changesets.Count == 0 || conflicts.Contains(branch.Name))
                    continue;

                SyncPhase exporting = StatusContainer.StartPhase(PhaseIdentifier.Exporting, changesets.Count);
                string sha = null;
                foreach (ChangesetInfo changeset in changesets)
                {
                    string parent = GetCommit(repository.GetChangeset(changeset.ParentId), exported);
                    sha = WriteCommit(repository, clone, changeset, parent);
                    exported[sha] = changeset.GUID.ToString();
                    exporting.Current++;
                }
                exporting.IsCompleted = true;

                string gitBranch = branch.Name == MAIN ? gitMain : branch.Name.Substring(branch.Name.IndexOf('/', 1) + 1);
                refSpecs.Add(sha + ":refs/heads/" + gitBranch);
            }

            if (refSpecs.Count == 0)
                return;

            SyncPhase uploading = StatusContainer.StartPhase(PhaseIdentifier.Uploading, 0);
            StatusContainer.Result = new SyncResult();
            StatusContainer.Result.PushResult = RunPush(clone, refSpecs);
            uploading.IsCompleted = true;

            foreach (string refSpec in refSpecs)
            {
                if (StatusContainer.Result.PushResult.RejectedReferences.ContainsKey(refSpec.Split(':')[1]))
                    continue;

                foreach (string sha in GitProcess.Run(clone, "rev-list", refSpec.Split(':')[0]).Split('\n'))
                {
                    if (exported.ContainsKey(sha))
                        AddMapping(sha, new Guid(exported[sha]));
                }
            }
        }

        static PushResult RunPush(string clone, List<string> refSpecs)
        {
            int exitCode;
            string error;
            List<string> args = new List<string> { "push", "--porcelain", "origin" };
            args.AddRange(refSpecs);
            string output = System.Text.Encoding.UTF8.GetString(
                GitProcess.Execute(clone, null, args.ToArray(), out exitCode, out error));

            PushResult result = new PushResult();
            foreach (string line in output.Split('\n'))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 3 && fields[0] == "!")
                    result.RejectedReferences[fields[1].Split(':')[1]] = fields[2];
            }

            if (exitCode != 0 && result.RejectedReferences.Count == 0)
                throw new InvalidOperationException(error.Trim());

            result.AllReferencesRejected = result.RejectedReferences.Count == refSpecs.Count;
            return result;
        }

        string WriteCommit(RepositoryData repository, string clone, ChangesetInfo changeset, string parent)
        {
            GitProcess.Run(clone, "read-tree", "--empty");
            string blobFile = Path.Combine(clone, "blob.tmp");

            foreach (KeyValuePair<string, RevisionInfo> entry in repository.GetTree(changeset.ChangesetId).GetRevisionsByPath())
            {
                if (entry.Value.Type == EnumRevisionType.Directory)
                    continue;

                File.WriteAllBytes(blobFile, repository.GetContent(entry.Value.Id));
                string blob = GitProcess.Run(clone, "hash-object", "-w", blobFile).Trim();
                GitProcess.Run(clone, "update-index", "--add", "--cacheinfo", "100644," + blob + "," + entry.Key.Substring(1));
            }

            string tree = GitProcess.Run(clone, "write-tree").Trim();
            Dictionary<string, string> identity = new Dictionary<string, string>();
            foreach (string role in new[] { "AUTHOR", "COMMITTER" })
            {
                identity["GIT_" + role + "_NAME"] = changeset.Owner.Data;
                identity["GIT_" + role + "_EMAIL"] = changeset.Owner.Data;
            }

            List<string> args = new List<string> { "commit-tree", tree, "-m", changeset.Comment ?? string.Empty };
            if (parent != null)
                args.AddRange(new[] { "-p", parent });

            return GitProcess.Run(clone, identity, args.ToArray()).Trim();
        }

        static Dictionary<string, byte[]> GetChangedContents(
            RepositoryData repository, string clone, string sha, Dictionary<string, RevisionInfo> tree)
        {
            Dictionary<string, string> blobs = new Dictionary<string, string>();
            HashSet<string> directories = new HashSet<string> { "/" };

            foreach (string line in GitProcess.Run(clone, "ls-tree", "-r", "-z", sha).Split('\0'))
            {
                if (line == string.Empty)
                    continue;

                string path = "/" + line.Substring(line.IndexOf('\t') + 1);
                blobs[path] = line.Split(' ')[2].Split('\t')[0];

                for (int i = path.LastIndexOf('/'); i > 0; i = path.LastIndexOf('/', i - 1))
                    directories.Add(path.Substring(0, i));
            }

            foreach (string path in tree.Keys.ToList())
            {
                if (!blobs.ContainsKey(path) && !directories.Contains(path))
                    tree.Remove(path);
            }

            Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();
            foreach (string directory in directories)
            {
                if (!tree.ContainsKey(directory))
                    result[directory] = null;
            }

            foreach (KeyValuePair<string, string> blob in blobs)
            {
                byte[] content = GitProcess.RunBytes(clone, null, "cat-file", "blob", blob.Value);
                if (!tree.ContainsKey(blob.Key) || !content.SequenceEqual(repository.GetContent(tree[blob.Key].Id)))
                    result[blob.Key] = content;
            }

            return result;
        }

        // parents, author, message
        static string[] ReadCommit(string clone, string sha)
        {
            string[] fields = GitProcess.Run(clone, "log", "-1", "--format=%P%x00%an%x00%B", sha).Split('\0');
            fields[0] = fields[0].Split(' ')[0];
            return fields;
        }

        long GetChangesetId(RepositoryData repository, string sha)
        {
            return repository.GetChangeset(mChangesetByCommit[sha]).ChangesetId;
        }

        string GetCommit(ChangesetInfo changeset, Dictionary<string, string> exported)
        {
            string result;
            if (mCommitByChangeset.TryGetValue(changeset.GUID, out result))
                return result;

            return exported.FirstOrDefault(entry => entry.Value == changeset.GUID.ToString()).Key;
        }

        string GetUrl()
        {
            if (string.IsNullOrEmpty(mSettings.User) || !mSettings.Repository.StartsWith("http"))
                return mSettings.Repository;

            UriBuilder result = new UriBuilder(mSettings.Repository);
            result.UserName = Uri.EscapeDataString(mSettings.User);
            result.Password = Uri.EscapeDataString(mSettings.Password ?? string.Empty);
            return result.Uri.ToString();
        }

        void LoadMappings()
        {
            if (!File.Exists(mMappingsFile))
                return;

            foreach (string line in File.ReadAllLines(mMappingsFile))
            {
                string[] fields = line.Split(' ');
                mChangesetByCommit[fields[0]] = new Guid(fields[1]);
                mCommitByChangeset[new Guid(fields[1])] = fields[0];
            }
        }

        void AddMapping(string sha, Guid changeset)
        {
            mChangesetByCommit[sha] = changeset;
            mCommitByChangeset[changeset] = sha;
            File.AppendAllLines(mMappingsFile, new[] { sha + " " + changeset });
        }

        const string MAIN = "/main";

        readonly Dictionary<string, Guid> mChangesetByCommit = new Dictionary<string, Guid>();
        readonly Dictionary<Guid, string> mCommitByChangeset = new Dictionary<Guid, string>();
        readonly RepositoryInfo mRepInfo;
        readonly SyncSettings mSettings;
        readonly string mMappingsFile;
    }
}
