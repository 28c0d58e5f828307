// Stand-in for ChangeListStorage of the workspace server (Codice.CM.WorkspaceServer.DataStore.ChangeList): the changelists
// of a workspace, one name a line in plastic.changelists of its metadata folder.
using System;
using System.IO;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.ChangeList
{
    public class ChangeListStorage
    {
        ChangeListStorage(string file)
        {
            mFile = file;
        }

        public static ChangeListStorage CreateFromWorkspace(WorkspaceInfo wkInfo)
        {
            return new ChangeListStorage(Path.Combine(
                wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, CHANGELISTS_FILE));
        }

        public string LoadChangeListFromName(string name, bool bIgnoreCase)
        {
            if (!File.Exists(mFile))
                return null;

            foreach (string line in File.ReadAllLines(mFile))
            {
                if (string.Equals(line, name,
                        bIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                    return line;
            }

            return null;
        }

        readonly string mFile;

        const string CHANGELISTS_FILE = "plastic.changelists";
    }
}
