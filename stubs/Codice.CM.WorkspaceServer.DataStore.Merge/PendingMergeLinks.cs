// Stand-in for the workspace server's store of pending merge links (Codice.CM.WorkspaceServer.DataStore.Merge): the
// merges applied to a workspace and not yet checked in, one "type source base" line each in .plastic/plastic.merges,
// and the merge left with conflicts to solve (in progress until finished or undone) in .plastic/plastic.mergeinprogress.
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Merge;

namespace Codice.CM.WorkspaceServer.DataStore.Merge
{
    public static class PendingMergeLinks
    {
        public static List<PendingMergeLink> Get(WorkspaceInfo wkInfo)
        {
            return Read(GetFile(wkInfo, LINKS_FILE));
        }

        public static PendingMergeLink GetInProgress(WorkspaceInfo wkInfo)
        {
            return Read(GetFile(wkInfo, IN_PROGRESS_FILE)).Find(link => true);
        }

        // null: no merge is in progress.
        public static void SetInProgress(WorkspaceInfo wkInfo, PendingMergeLink link)
        {
            File.Delete(GetFile(wkInfo, IN_PROGRESS_FILE));
            if (link != null)
                Write(GetFile(wkInfo, IN_PROGRESS_FILE), link);
        }

        static List<PendingMergeLink> Read(string file)
        {
            List<PendingMergeLink> result = new List<PendingMergeLink>();

            if (!File.Exists(file))
                return result;

            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split(' ');
                PendingMergeLink link = new PendingMergeLink();
                link.MergeType = (MergeType)System.Enum.Parse(typeof(MergeType), fields[0]);
                link.SourceChangesetId = long.Parse(fields[1]);
                link.BaseChangesetId = long.Parse(fields[2]);
                result.Add(link);
            }

            return result;
        }

        public static void Add(WorkspaceInfo wkInfo, PendingMergeLink link)
        {
            Write(GetFile(wkInfo, LINKS_FILE), link);
        }

        static void Write(string file, PendingMergeLink link)
        {
            File.AppendAllLines(file, new string[] { string.Format("{0} {1} {2}",
                link.MergeType, link.SourceChangesetId, link.BaseChangesetId) });
        }

        public static void Clear(WorkspaceInfo wkInfo)
        {
            File.Delete(GetFile(wkInfo, LINKS_FILE));
            File.Delete(GetFile(wkInfo, IN_PROGRESS_FILE));
        }

        static string GetFile(WorkspaceInfo wkInfo, string name)
        {
            return Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, name);
        }

        const string LINKS_FILE = "plastic.merges";
        const string IN_PROGRESS_FILE = "plastic.mergeinprogress";
    }
}
