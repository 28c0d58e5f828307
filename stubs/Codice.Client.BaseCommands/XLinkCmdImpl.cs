// Stand-in for XLinkCmdImpl of the client core (Codice.Client.BaseCommands): creates and edits an xlink of a workspace,
// a pending change (WorkspaceContent) whose folder holds the target repository's tree at the target changeset.
using System.Collections.Generic;
using System.IO;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands
{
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

            if (WorkspaceContent.GetXlinks(wkInfo).Find(fields => fields[0] ==
                    WorkspaceContent.GetServerPath(wkInfo, xlinkParams.path)) == null)
                throw new CmException("XLINK_NOT_FOUND", new object[] { xlinkParams.path });

            Directory.Delete(xlinkParams.path, true);
            Write(xlinkParams);
        }

        static void Write(XlinkParams xlinkParams)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(
                xlinkParams.repSpec.Server, xlinkParams.repSpec.Name);
            Directory.CreateDirectory(xlinkParams.path);

            foreach (KeyValuePair<string, RevisionInfo> item in
                repository.GetTree(xlinkParams.changesetId).GetRevisionsByPath())
            {
                string localPath = Path.Combine(xlinkParams.path,
                    item.Key.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));

                if (item.Value.Type == EnumRevisionType.Directory)
                {
                    Directory.CreateDirectory(localPath);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllBytes(localPath, repository.GetContent(item.Value.Id));
            }

            WorkspaceContent.SetXlink(WorkspaceStore.FindFromPath(xlinkParams.path), xlinkParams.path,
                xlinkParams.repSpec.ToString(), xlinkParams.changesetId, xlinkParams.writable);
        }
    }
}
