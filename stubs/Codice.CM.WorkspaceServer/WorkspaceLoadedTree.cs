// Stand-in for the workspace server's loaded tree (Codice.CM.WorkspaceServer): the revisions, by repository path, of the
// changeset a workspace has loaded (named in its .plastic folder; the repository's first changeset otherwise).
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceLoadedTree
    {
        public static Dictionary<string, RevisionInfo> Get(WorkspaceInfo wkInfo)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);

            string file = Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, CHANGESET_FILE);
            long changesetId = File.Exists(file) ? long.Parse(File.ReadAllText(file).Trim()) : 0;

            return repository.GetTree(changesetId).GetRevisionsByPath();
        }

        public static string GetServerPath(WorkspaceInfo wkInfo, string localPath)
        {
            string relative = Path.GetRelativePath(wkInfo.ClientPath, Path.GetFullPath(localPath));
            return relative == "." ? "/" : "/" + relative.Replace(Path.DirectorySeparatorChar, '/');
        }

        public static bool IsMetadata(WorkspaceInfo wkInfo, string path)
        {
            string serverPath = GetServerPath(wkInfo, path);
            return serverPath == "/" + WorkspaceStore.METADATA_FOLDER
                || serverPath.StartsWith("/" + WorkspaceStore.METADATA_FOLDER + "/");
        }

        const string CHANGESET_FILE = "plastic.changeset";
    }
}
