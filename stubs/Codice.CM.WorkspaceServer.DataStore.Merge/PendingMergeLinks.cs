// Stand-in for the workspace server's store of pending merge links (Codice.CM.WorkspaceServer.DataStore.Merge): the
// merges applied to a workspace and not yet checked in, one "type source base" line each in .plastic/plastic.merges.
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
            List<PendingMergeLink> result = new List<PendingMergeLink>();
            string file = GetFile(wkInfo);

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
            File.AppendAllLines(GetFile(wkInfo), new string[] { string.Format("{0} {1} {2}",
                link.MergeType, link.SourceChangesetId, link.BaseChangesetId) });
        }

        public static void Clear(WorkspaceInfo wkInfo)
        {
            File.Delete(GetFile(wkInfo));
        }

        static string GetFile(WorkspaceInfo wkInfo)
        {
            return Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, "plastic.merges");
        }
    }
}
