// Stand-in for the client core's update downloader (Codice.Client.GameUI.Update): writes revisions of the in-process
// server to the workspace and loads them item by item.
using System.IO;

using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Update
{
    public class UpdateDownloader : IUpdateDownloader
    {
        public UpdateDownloader(WorkspaceInfo wkInfo)
        {
            WkInfo = wkInfo;
        }

        public void DownloadFile(RepositorySpec repSpec, RevisionInfo revInfo, string path, int fsProtection, bool bOverwrite)
        {
            if (File.Exists(path) && !bOverwrite)
                return;

            File.WriteAllBytes(path, WorkspaceContent.GetRepository(WkInfo).GetContent(revInfo.Id));
            WorkspaceContent.SetPartialRevision(WkInfo, WorkspaceContent.GetServerPath(WkInfo, path), revInfo);
        }

        public void DownloadPending()
        {
        }

        public readonly WorkspaceInfo WkInfo;
    }
}
