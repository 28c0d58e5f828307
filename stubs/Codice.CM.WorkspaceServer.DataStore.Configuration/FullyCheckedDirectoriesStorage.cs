// Stand-in for FullyCheckedDirectoriesStorage of the workspace server (Codice.CM.WorkspaceServer.DataStore.Configuration):
// the directories a Gluon configuration loaded whole, one repository path a line in `.plastic/plastic.fullychecked`.
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Partial;

namespace Codice.CM.WorkspaceServer.DataStore.Configuration
{
    public static class FullyCheckedDirectoriesStorage
    {
        public static List<FullyCheckedDirectory> Load(WorkspaceInfo wkInfo)
        {
            List<FullyCheckedDirectory> result = new List<FullyCheckedDirectory>();
            string file = GetFile(wkInfo);
            if (!File.Exists(file))
                return result;

            foreach (string line in File.ReadAllLines(file))
            {
                FullyCheckedDirectory directory = new FullyCheckedDirectory();
                directory.Path = line;
                result.Add(directory);
            }

            return result;
        }

        public static void Save(WorkspaceInfo wkInfo, List<FullyCheckedDirectory> directories)
        {
            File.WriteAllLines(GetFile(wkInfo), directories.ConvertAll(directory => directory.Path));
        }

        static string GetFile(WorkspaceInfo wkInfo)
        {
            return Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, "plastic.fullychecked");
        }
    }
}
