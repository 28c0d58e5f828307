// Stand-in for the workspace server's tree of loaded items (Codice.CM.WorkspaceServer): the changeset a workspace
// has loaded (kept in its .plastic folder), and the changes on disk against that changeset's tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceContent
    {
        public static long GetLoadedChangeset(WorkspaceInfo wkInfo)
        {
            string file = GetMetadataFile(wkInfo, CHANGESET_FILE);
            return File.Exists(file) ? long.Parse(File.ReadAllText(file).Trim()) : 0;
        }

        public static void SetLoadedChangeset(WorkspaceInfo wkInfo, long changesetId)
        {
            File.WriteAllText(GetMetadataFile(wkInfo, CHANGESET_FILE), changesetId.ToString());
            ClearPartialRevisions(wkInfo);
        }

        public static RepositoryData GetRepository(WorkspaceInfo wkInfo)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
        }

        // The tree of the loaded changeset, with the revisions a partial (Gluon) update loaded item by item.
        public static Dictionary<string, RevisionInfo> GetLoadedTree(WorkspaceInfo wkInfo)
        {
            RepositoryData repository = GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> result = repository.GetTree(GetLoadedChangeset(wkInfo)).GetRevisionsByPath();

            foreach (string line in ReadLines(wkInfo, PARTIAL_FILE))
            {
                string[] fields = line.Split('\t');
                long revisionId = long.Parse(fields[1]);

                if (revisionId == -1)
                    result.Remove(fields[0]);
                else
                    result[fields[0]] = repository.FindRevision(revisionId);
            }

            return result;
        }

        public static void SetPartialRevision(WorkspaceInfo wkInfo, string serverPath, RevisionInfo revision)
        {
            List<string> lines = ReadLines(wkInfo, PARTIAL_FILE);
            lines.RemoveAll(line => line.Split('\t')[0] == serverPath);
            lines.Add(serverPath + "\t" + (revision == null ? -1 : revision.Id));
            File.WriteAllLines(GetMetadataFile(wkInfo, PARTIAL_FILE), lines);
        }

        public static void ClearPartialRevisions(WorkspaceInfo wkInfo)
        {
            File.Delete(GetMetadataFile(wkInfo, PARTIAL_FILE));
        }

        static List<string> ReadLines(WorkspaceInfo wkInfo, string name)
        {
            string file = GetMetadataFile(wkInfo, name);
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
        }

        public static string GetServerPath(WorkspaceInfo wkInfo, string localPath)
        {
            string relative = Path.GetRelativePath(wkInfo.ClientPath, Path.GetFullPath(localPath));
            return relative == "." ? "/" : "/" + relative.Replace(Path.DirectorySeparatorChar, '/');
        }

        public static string GetLocalPath(WorkspaceInfo wkInfo, string serverPath)
        {
            return Path.Combine(wkInfo.ClientPath,
                serverPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public static List<ChangeInfo> GetChanges(WorkspaceInfo wkInfo, WorkspaceStatusOptions options)
        {
            RepositoryData repository = GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> tree = GetLoadedTree(wkInfo);

            List<ChangeInfo> result = new List<ChangeInfo>();
            List<ChangeInfo> deleted = new List<ChangeInfo>();
            List<ChangeInfo> privates = new List<ChangeInfo>();
            HashSet<string> added = new HashSet<string>(ReadLines(wkInfo, ADDED_FILE));
            HashSet<string> removed = new HashSet<string>(ReadLines(wkInfo, DELETED_FILE));
            HashSet<string> checkedOut = new HashSet<string>(ReadLines(wkInfo, CHECKEDOUT_FILE));

            foreach (KeyValuePair<string, RevisionInfo> item in tree)
            {
                if (item.Value.Type == EnumRevisionType.Directory)
                    continue;

                string localPath = GetLocalPath(wkInfo, item.Key);

                if (removed.Contains(item.Key))
                {
                    result.Add(NewChange(localPath, ChangeTypes.Deleted, item.Value));
                    continue;
                }

                if (!File.Exists(localPath))
                {
                    deleted.Add(NewChange(localPath, ChangeTypes.LocallyDeleted, item.Value));
                    continue;
                }

                ChangeTypes types = (checkedOut.Contains(item.Key) ? ChangeTypes.CheckedOut : ChangeTypes.None) |
                    (File.ReadAllBytes(localPath).SequenceEqual(repository.GetContent(item.Value.Id)) ?
                        ChangeTypes.None : ChangeTypes.Changed);

                if (types != ChangeTypes.None)
                    result.Add(NewChange(localPath, types, item.Value));
            }

            foreach (string[] xlink in GetXlinks(wkInfo))
                result.Add(NewXlinkChange(wkInfo, xlink));

            List<string> xlinkPaths = GetXlinkPaths(wkInfo);
            foreach (string file in Directory.EnumerateFiles(
                wkInfo.ClientPath, "*", SearchOption.AllDirectories))
            {
                if (IsMetadata(wkInfo, file) ||
                    xlinkPaths.Exists(xlinkPath => GetServerPath(wkInfo, file).StartsWith(xlinkPath + "/")) ||
                    (tree.ContainsKey(GetServerPath(wkInfo, file)) && !removed.Contains(GetServerPath(wkInfo, file))))
                    continue;

                privates.Add(NewChange(file, added.Contains(GetServerPath(wkInfo, file)) ?
                    ChangeTypes.Added : ChangeTypes.Private, null));
            }

            result.AddRange(MatchRecordedMoves(wkInfo, deleted, privates));

            if ((options & WorkspaceStatusOptions.PendingChanges) != 0)
                options |= WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted |
                    WorkspaceStatusOptions.CalculateLocalMoves;

            if ((options & WorkspaceStatusOptions.CalculateLocalMoves) != 0)
                result.AddRange(MatchMoved(repository, deleted, privates));

            if ((options & WorkspaceStatusOptions.FindLocallyDeleted) != 0)
                result.AddRange(deleted);

            if ((options & WorkspaceStatusOptions.FindPrivates) != 0)
                result.AddRange(privates);

            if ((options & WorkspaceStatusOptions.FindChanged) == 0)
                result.RemoveAll(change => change.ChangeTypes == ChangeTypes.Changed);

            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            foreach (ChangeInfo change in result)
                change.RepositorySpec = repSpec;

            result.Sort((x, y) => string.CompareOrdinal(x.Path, y.Path));
            return result;
        }

        public static bool IsMetadata(WorkspaceInfo wkInfo, string path)
        {
            return GetServerPath(wkInfo, path).StartsWith("/" + WorkspaceStore.METADATA_FOLDER);
        }

        static List<ChangeInfo> MatchMoved(
            RepositoryData repository, List<ChangeInfo> deleted, List<ChangeInfo> privates)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (ChangeInfo deletedChange in deleted.ToArray())
            {
                byte[] content = repository.GetContent(deletedChange.RevInfo.Id);

                ChangeInfo privateChange = privates.Find(
                    change => File.ReadAllBytes(change.Path).SequenceEqual(content));

                if (privateChange == null)
                    continue;

                deleted.Remove(deletedChange);
                privates.Remove(privateChange);

                ChangeInfo moved = NewChange(privateChange.Path, ChangeTypes.MovedChanged, deletedChange.RevInfo);
                moved.OldPath = deletedChange.Path;
                moved.SimilarityPerUnit = 1;
                result.Add(moved);
            }

            return result;
        }

        static ChangeInfo NewChange(string path, ChangeTypes types, RevisionInfo revInfo)
        {
            ChangeInfo result = new ChangeInfo();
            result.Path = path;
            result.ChangeTypes = types;
            result.RevInfo = revInfo;
            result.Size = File.Exists(path) ? new FileInfo(path).Length : 0;
            result.LocalInfo.IsMissing = !File.Exists(path);
            result.LocalInfo.LastModifiedUtc = File.GetLastWriteTimeUtc(path);
            return result;
        }

        // An xlink added or edited: "server path, repository spec, changeset, writable", until undone.
        public static List<string[]> GetXlinks(WorkspaceInfo wkInfo)
        {
            return ReadLines(wkInfo, XLINKS_FILE).ConvertAll(line => line.Split('\t'));
        }

        // The server paths of the xlinks added or edited and of those in the loaded tree: their files are the targets'.
        public static List<string> GetXlinkPaths(WorkspaceInfo wkInfo)
        {
            RepositoryData repository = GetRepository(wkInfo);
            List<string> result = GetXlinks(wkInfo).ConvertAll(xlink => xlink[0]);

            foreach (KeyValuePair<string, RevisionInfo> item in GetLoadedTree(wkInfo))
            {
                if (repository.GetXlink(item.Value.Id) != null && !result.Contains(item.Key))
                    result.Add(item.Key);
            }

            return result;
        }

        public static void SetXlink(WorkspaceInfo wkInfo, string path, string repSpec, long changesetId, bool bWritable)
        {
            List<string> lines = ReadLines(wkInfo, XLINKS_FILE);
            lines.RemoveAll(line => line.Split('\t')[0] == GetServerPath(wkInfo, path));
            lines.Add(string.Join("\t", GetServerPath(wkInfo, path), repSpec, changesetId, bWritable));
            File.WriteAllLines(GetMetadataFile(wkInfo, XLINKS_FILE), lines);
        }

        static ChangeInfo NewXlinkChange(WorkspaceInfo wkInfo, string[] xlink)
        {
            ChangeInfo result = NewChange(GetLocalPath(wkInfo, xlink[0]), ChangeTypes.Added, null);
            result.IsXlink = true;
            result.LocalInfo.IsMissing = !Directory.Exists(result.Path);
            result.ClientXLink = new Codice.Client.Commands.Xlinks.ClientXlink();
            result.ClientXLink.Root = "/";
            result.ClientXLink.RepSpec = RepositorySpec.Parse(xlink[1]);
            result.ClientXLink.ChangesetId = long.Parse(xlink[2]);
            result.ClientXLink.Writable = bool.Parse(xlink[3]);
            return result;
        }

        // A move applied by hand (a private file that is a deleted one, changed): kept until checked in or undone.
        public static void AddMove(WorkspaceInfo wkInfo, string oldPath, string newPath)
        {
            List<string> lines = ReadMoves(wkInfo);
            lines.Add(GetServerPath(wkInfo, oldPath) + "\t" + GetServerPath(wkInfo, newPath));
            File.WriteAllLines(GetMetadataFile(wkInfo, MOVES_FILE), lines);
        }

        // A private file added to version control: kept until checked in or undone.
        public static void AddAdded(WorkspaceInfo wkInfo, string path)
        {
            AddLine(wkInfo, ADDED_FILE, path);
        }

        // A controlled file deleted while kept on disk: a deleted change, its file private, until checked in or undone.
        public static void AddDeleted(WorkspaceInfo wkInfo, string path)
        {
            AddLine(wkInfo, DELETED_FILE, path);
        }

        // A controlled file checked out: a checked-out change (changed or not), until checked in or undone.
        public static void AddCheckedOut(WorkspaceInfo wkInfo, string path)
        {
            AddLine(wkInfo, CHECKEDOUT_FILE, path);
        }

        public static bool IsCheckedOut(WorkspaceInfo wkInfo, string serverPath)
        {
            return ReadLines(wkInfo, CHECKEDOUT_FILE).Contains(serverPath);
        }

        static void AddLine(WorkspaceInfo wkInfo, string name, string path)
        {
            List<string> lines = ReadLines(wkInfo, name);
            if (!lines.Contains(GetServerPath(wkInfo, path)))
                lines.Add(GetServerPath(wkInfo, path));
            File.WriteAllLines(GetMetadataFile(wkInfo, name), lines);
        }

        public static void RemoveAdded(WorkspaceInfo wkInfo, ICollection<string> paths)
        {
            List<string> lines = ReadLines(wkInfo, ADDED_FILE);
            lines.RemoveAll(serverPath => paths.Contains(GetLocalPath(wkInfo, serverPath)));
            File.WriteAllLines(GetMetadataFile(wkInfo, ADDED_FILE), lines);
        }

        public static void RemoveMoves(WorkspaceInfo wkInfo, ICollection<string> paths)
        {
            List<string> lines = ReadMoves(wkInfo);
            lines.RemoveAll(line => line.Split('\t').Any(
                serverPath => paths.Contains(GetLocalPath(wkInfo, serverPath))));
            File.WriteAllLines(GetMetadataFile(wkInfo, MOVES_FILE), lines);

            List<string> added = ReadLines(wkInfo, ADDED_FILE);
            added.RemoveAll(serverPath => paths.Contains(GetLocalPath(wkInfo, serverPath)));
            File.WriteAllLines(GetMetadataFile(wkInfo, ADDED_FILE), added);

            List<string> xlinks = ReadLines(wkInfo, XLINKS_FILE);
            xlinks.RemoveAll(line => paths.Contains(GetLocalPath(wkInfo, line.Split('\t')[0])));
            File.WriteAllLines(GetMetadataFile(wkInfo, XLINKS_FILE), xlinks);

            List<string> removed = ReadLines(wkInfo, DELETED_FILE);
            removed.RemoveAll(serverPath => paths.Contains(GetLocalPath(wkInfo, serverPath)));
            File.WriteAllLines(GetMetadataFile(wkInfo, DELETED_FILE), removed);

            List<string> checkedOut = ReadLines(wkInfo, CHECKEDOUT_FILE);
            checkedOut.RemoveAll(serverPath => paths.Contains(GetLocalPath(wkInfo, serverPath)));
            File.WriteAllLines(GetMetadataFile(wkInfo, CHECKEDOUT_FILE), checkedOut);
        }

        // Candidate sources of a private file: the deleted files, with the share of their lines the file keeps.
        public static List<ChangeInfo> GetMatches(WorkspaceInfo wkInfo, string path, double allowedChangesPerUnit)
        {
            RepositoryData repository = GetRepository(wkInfo);
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (ChangeInfo deleted in GetChanges(wkInfo, WorkspaceStatusOptions.FindLocallyDeleted))
            {
                ChangeInfo match = NewChange(Path.GetFullPath(path), ChangeTypes.MovedChanged, deleted.RevInfo);
                match.OldPath = deleted.Path;
                match.RepositorySpec = deleted.RepositorySpec;
                match.SimilarityPerUnit = GetSimilarity(
                    repository.GetContent(deleted.RevInfo.Id), File.ReadAllBytes(path));

                if (match.SimilarityPerUnit >= 1 - allowedChangesPerUnit)
                    result.Add(match);
            }

            result.Sort((x, y) => y.SimilarityPerUnit.CompareTo(x.SimilarityPerUnit));
            return result;
        }

        static double GetSimilarity(byte[] original, byte[] changed)
        {
            List<string> originalLines = new List<string>(
                System.Text.Encoding.UTF8.GetString(original).Split('\n'));
            string[] changedLines = System.Text.Encoding.UTF8.GetString(changed).Split('\n');

            int kept = 0;
            foreach (string line in changedLines)
            {
                if (originalLines.Remove(line))
                    kept++;
            }

            return (double)kept / Math.Max(changedLines.Length, kept + originalLines.Count);
        }

        static List<ChangeInfo> MatchRecordedMoves(
            WorkspaceInfo wkInfo, List<ChangeInfo> deleted, List<ChangeInfo> privates)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (string line in ReadMoves(wkInfo))
            {
                string[] paths = line.Split('\t');
                ChangeInfo deletedChange = deleted.Find(c => c.Path == GetLocalPath(wkInfo, paths[0]));
                ChangeInfo privateChange = privates.Find(c => c.Path == GetLocalPath(wkInfo, paths[1]));

                if (deletedChange == null || privateChange == null)
                    continue;

                deleted.Remove(deletedChange);
                privates.Remove(privateChange);

                ChangeInfo moved = NewChange(privateChange.Path, ChangeTypes.MovedChanged, deletedChange.RevInfo);
                moved.OldPath = deletedChange.Path;
                result.Add(moved);
            }

            return result;
        }

        static List<string> ReadMoves(WorkspaceInfo wkInfo)
        {
            string file = GetMetadataFile(wkInfo, MOVES_FILE);
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
        }

        static string GetMetadataFile(WorkspaceInfo wkInfo, string name)
        {
            return Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, name);
        }

        const string CHANGESET_FILE = "plastic.changeset";
        const string MOVES_FILE = "plastic.moves";
        const string ADDED_FILE = "plastic.added";
        const string PARTIAL_FILE = "plastic.partial";
        const string DELETED_FILE = "plastic.deleted";
        const string XLINKS_FILE = "plastic.xlinks";
        const string CHECKEDOUT_FILE = "plastic.checkedout";
    }
}
