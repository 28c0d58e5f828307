// Stand-in for FileDownloader of the client core (Codice.Client.BaseCommands.Download): writes the data of the
// revisions asked for to their output files, taking it from the in-process repository server.
using System;
using System.Collections;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands.Download
{
    public class FileDownloader
    {
        public FileDownloader(int poolSize, bool bCheckHash, bool bUseCache, object notifier)
        {
        }

        public void Download(string server, RepId repId, DownloadFileInfo fileInfo, IItemHandler itemHandler)
        {
            mPending.Add(fileInfo);
        }

        public void DownloadAll()
        {
            foreach (DownloadFileInfo fileInfo in mPending)
            {
                try
                {
                    byte[] content = RepositoryServer.Get().GetRepository(
                        fileInfo.Server, fileInfo.RepId).GetContent(fileInfo.RequestedRevId);

                    if (content == null)
                        throw new InvalidOperationException(string.Format(
                            "The revision {0} has no data.", fileInfo.RequestedRevId));

                    File.WriteAllBytes(fileInfo.outputfile, content);
                    fileInfo.IsCorrect = true;
                }
                catch (Exception ex)
                {
                    fileInfo.error = ex.Message;
                }

                mDownloaded.Add(fileInfo);
            }

            mPending.Clear();
        }

        public IList GetDownloadedFileInfos()
        {
            return mDownloaded;
        }

        readonly ArrayList mPending = new ArrayList();
        readonly ArrayList mDownloaded = new ArrayList();
    }
}
