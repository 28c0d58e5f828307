// Stand-in for XLinkCmdImpl of the client core (Codice.Client.BaseCommands): creates and edits an xlink of a workspace,
// a pending change (WorkspaceContent) whose folder holds the target repository's tree at the target changeset (an
// update loads a checked-in xlink's folder the same way).
using System.Collections.Generic;
using System.IO;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands
{
    /// <summary>
    /// Create refuses an existing path; edit requires a recorded xlink there and deletes its folder
    /// first. Both then write the target tree at the changeset into the folder and record the xlink
    /// with the spec text and writable flag.
    /// </summary>
    public class XLinkCmdImpl
    {
        public class XlinkParams
        {
            public string path;
            public RepositorySpec repSpec;
            public long changesetId;
            public bool writable;
        }

        public XLinkCmdImpl(ICmdNotifier notifier)
        {
        }

        public void CreateXlink(XlinkParams xlinkParams)
        {
            if (File.Exists(xlinkParams.path) || Directory.Exists(xlinkParams.path))
                throw new CmException("ITEM_ALREADY_EXISTS", new object[] { xlinkParams.path });

            Write(xlinkParams);
        }

        public void EditXlink(XlinkParams xlinkParams)
        {
            WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(xlinkParams.path);

            if (!WorkspaceContent.GetXlinkPaths(wkInfo).Contains(
                    WorkspaceContent.GetServerPath(wkInfo, xlinkParams.path)))
                throw new CmException("XLINK_NOT_FOUND", new object[] { xlinkParams.path });

            Directory.Delete(xlinkParams.path, true);
            Write(xlinkParams);
        }

        static void Write(XlinkParams xlinkParams)
        {
            LoadTarget(xlinkParams.path, xlinkParams.repSpec, xlinkParams.changesetId);

            WorkspaceContent.SetXlink(WorkspaceStore.FindFromPath(xlinkParams.path), xlinkParams.path,
                xlinkParams.repSpec.ToString(), xlinkParams.changesetId, xlinkParams.writable);
        }

        // Writes the target repository's tree at the changeset in the xlink's folder.
        internal static void LoadTarget(string path, RepositorySpec repSpec, long changesetId)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            Directory.CreateDirectory(path);

            foreach (KeyValuePair<string, RevisionInfo> item in repository.GetTree(changesetId).GetRevisionsByPath())
            {
                string localPath = Path.Combine(path,
                    item.Key.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));

                if (item.Value.Type == EnumRevisionType.Directory)
                {
                    Directory.CreateDirectory(localPath);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllBytes(localPath, repository.GetContent(item.Value.Id));
            }
        }
    }
}
