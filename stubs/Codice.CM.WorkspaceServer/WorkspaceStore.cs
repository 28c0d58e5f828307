// Stand-in for the product's workspace server (Codice.CM.WorkspaceServer): workspaces are folders on disk
// with a ".plastic" metadata folder (workspace name and id, selector), listed in plastic.workspaces of the
// user's configuration folder.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Utils;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceStore
    {
        public const string METADATA_FOLDER = ".plastic";

        public static WorkspaceInfo Create(string wkPath, string wkName, RepositorySpec repSpec, string branchName)
        {
            lock (mLock)
            {
                string fullPath = Path.GetFullPath(wkPath);

                foreach (WorkspaceInfo existing in GetAll())
                {
                    if (existing.Name == wkName)
                        throw new InvalidOperationException(string.Format(
                            "The workspace '{0}' already exists.", wkName));

                    if (PathEquals(existing.ClientPath, fullPath))
                        throw new InvalidOperationException(string.Format(
                            "The path '{0}' is already a workspace.", fullPath));
                }

                WorkspaceInfo result = new WorkspaceInfo(wkName, fullPath);

                string metadataPath = Path.Combine(fullPath, METADATA_FOLDER);
                Directory.CreateDirectory(metadataPath);
                File.WriteAllLines(Path.Combine(metadataPath, WORKSPACE_FILE),
                    new string[] { result.Name, result.Id.ToString() });
                File.WriteAllLines(Path.Combine(metadataPath, SELECTOR_FILE),
                    new string[] { repSpec.ToString(), branchName });

                List<string> lines = ReadListFile();
                lines.Add(string.Join(SEPARATOR, result.Name, result.ClientPath, result.Id.ToString()));
                File.WriteAllLines(GetListFile(), lines);

                return result;
            }
        }

        // A workspace folder (with its .plastic metadata) that is not in the list is listed again.
        public static WorkspaceInfo AddExisting(string path)
        {
            lock (mLock)
            {
                string fullPath = Path.GetFullPath(path);
                string file = Path.Combine(fullPath, METADATA_FOLDER, WORKSPACE_FILE);

                if (!File.Exists(file))
                    throw new InvalidOperationException(string.Format("'{0}' is not a workspace.", fullPath));

                string[] fields = File.ReadAllLines(file);
                WorkspaceInfo result = FindFromId(new Guid(fields[1]));
                if (result != null)
                    return result;

                result = new WorkspaceInfo(fields[0], fullPath);
                result.Id = new Guid(fields[1]);

                List<string> lines = ReadListFile();
                lines.Add(string.Join(SEPARATOR, result.Name, result.ClientPath, result.Id.ToString()));
                File.WriteAllLines(GetListFile(), lines);
                return result;
            }
        }

        public static WorkspaceInfo Rename(WorkspaceInfo wkInfo, string newName)
        {
            lock (mLock)
            {
                foreach (WorkspaceInfo existing in GetAll())
                {
                    if (existing.Name == newName && existing.Id != wkInfo.Id)
                        throw new InvalidOperationException(string.Format(
                            "The workspace '{0}' already exists.", newName));
                }

                WorkspaceInfo result = FindFromId(wkInfo.Id);
                result.Name = newName;

                File.WriteAllLines(Path.Combine(result.ClientPath, METADATA_FOLDER, WORKSPACE_FILE),
                    new string[] { result.Name, result.Id.ToString() });
                WriteListFile(wkInfo.Id, result);
                return result;
            }
        }

        // The workspace is forgotten and its metadata removed; its files stay.
        public static void Remove(WorkspaceInfo wkInfo)
        {
            lock (mLock)
            {
                string metadataPath = Path.Combine(wkInfo.ClientPath, METADATA_FOLDER);
                if (Directory.Exists(metadataPath))
                    Directory.Delete(metadataPath, true);

                WriteListFile(wkInfo.Id, null);
            }
        }

        static void WriteListFile(Guid wkId, WorkspaceInfo replacement)
        {
            List<string> lines = new List<string>();
            foreach (WorkspaceInfo wkInfo in GetAll())
            {
                WorkspaceInfo entry = wkInfo.Id == wkId ? replacement : wkInfo;
                if (entry != null)
                    lines.Add(string.Join(SEPARATOR, entry.Name, entry.ClientPath, entry.Id.ToString()));
            }
            File.WriteAllLines(GetListFile(), lines);
        }

        public static WorkspaceInfo[] GetAll()
        {
            lock (mLock)
            {
                List<WorkspaceInfo> result = new List<WorkspaceInfo>();

                foreach (string line in ReadListFile())
                {
                    string[] fields = line.Split(new string[] { SEPARATOR }, StringSplitOptions.None);
                    if (fields.Length != 3)
                        continue;

                    WorkspaceInfo wkInfo = new WorkspaceInfo(fields[0], fields[1]);
                    wkInfo.Id = new Guid(fields[2]);
                    result.Add(wkInfo);
                }

                return result.ToArray();
            }
        }

        public static WorkspaceInfo FindFromPath(string path)
        {
            string fullPath = Path.GetFullPath(path);

            foreach (WorkspaceInfo wkInfo in GetAll())
            {
                if (PathEquals(wkInfo.ClientPath, fullPath) ||
                    fullPath.StartsWith(wkInfo.ClientPath + Path.DirectorySeparatorChar,
                        PathComparison()))
                    return wkInfo;
            }

            return null;
        }

        public static WorkspaceInfo FindFromId(Guid wkId)
        {
            foreach (WorkspaceInfo wkInfo in GetAll())
            {
                if (wkInfo.Id == wkId)
                    return wkInfo;
            }

            return null;
        }

        public static RepositorySpec GetRepositorySpec(WorkspaceInfo wkInfo)
        {
            return RepositorySpec.Parse(ReadSelector(wkInfo)[0]);
        }

        public static string GetBranchName(WorkspaceInfo wkInfo)
        {
            return ReadSelector(wkInfo)[1];
        }

        public static void SetBranchName(WorkspaceInfo wkInfo, string branchName)
        {
            File.WriteAllLines(Path.Combine(wkInfo.ClientPath, METADATA_FOLDER, SELECTOR_FILE),
                new string[] { ReadSelector(wkInfo)[0], branchName });
        }

        static string[] ReadSelector(WorkspaceInfo wkInfo)
        {
            string file = Path.Combine(wkInfo.ClientPath, METADATA_FOLDER, SELECTOR_FILE);

            if (!File.Exists(file))
                throw new InvalidOperationException(string.Format(
                    "'{0}' is not a workspace.", wkInfo.ClientPath));

            return File.ReadAllLines(file);
        }

        static List<string> ReadListFile()
        {
            string file = GetListFile();

            if (!File.Exists(file))
                return new List<string>();

            return new List<string>(File.ReadAllLines(file));
        }

        static string GetListFile()
        {
            return UserConfigFolder.GetConfigFile(LIST_FILE);
        }

        static bool PathEquals(string path1, string path2)
        {
            return string.Equals(
                path1.TrimEnd(Path.DirectorySeparatorChar),
                path2.TrimEnd(Path.DirectorySeparatorChar),
                PathComparison());
        }

        static StringComparison PathComparison()
        {
            return PlatformIdentifier.IsWindows() || PlatformIdentifier.IsMac() ?
                StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        }

        const string LIST_FILE = "plastic.workspaces";
        const string WORKSPACE_FILE = "plastic.workspace";
        const string SELECTOR_FILE = "plastic.selector";
        const string SEPARATOR = "\t";

        static readonly object mLock = new object();
    }
}
