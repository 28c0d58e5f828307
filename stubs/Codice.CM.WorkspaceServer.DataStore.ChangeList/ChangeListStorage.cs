// Stand-in for ChangeListStorage of the workspace server (Codice.CM.WorkspaceServer.DataStore.ChangeList): the user's
// changelists of a workspace and the paths of the changes in each, kept in .plastic/plastic.changelists.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Commands;
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.ChangeList
{
    public class ChangeListStorage
    {
        public readonly List<ChangeListInfo> ChangeLists = new List<ChangeListInfo>();
        public readonly Dictionary<string, List<string>> PathsByChangeList = new Dictionary<string, List<string>>();

        public static ChangeListStorage CreateFromWorkspace(WorkspaceInfo wkInfo)
        {
            ChangeListStorage result = new ChangeListStorage(
                Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, "plastic.changelists"));

            if (!File.Exists(result.mFile))
                return result;

            foreach (string line in File.ReadAllLines(result.mFile))
            {
                string[] fields = line.Split('\t');

                ChangeListInfo info = new ChangeListInfo();
                info.Name = fields[0];
                info.Description = fields[1];
                info.IsPersistent = bool.Parse(fields[2]);
                result.ChangeLists.Add(info);
                result.PathsByChangeList[info.Name] = new List<string>(
                    fields[3].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            }

            return result;
        }

        public ChangeListInfo LoadChangeListFromName(string name, bool bIgnoreCase)
        {
            return ChangeLists.Find(info => string.Equals(info.Name, name,
                bIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (ChangeListInfo info in ChangeLists)
                lines.Add(string.Join("\t", info.Name, info.Description, info.IsPersistent.ToString(),
                    string.Join("|", PathsByChangeList[info.Name])));

            File.WriteAllLines(mFile, lines);
        }

        ChangeListStorage(string file)
        {
            mFile = file;
        }

        readonly string mFile;
    }
}
