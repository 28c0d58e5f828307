/*
 * Batches downloads of revision contents from one server. Download queues each revision once,
 * keyed by revision id. Flush then runs the queued downloads and hands each resulting file path,
 * and any error, back to the revision that requested it. Revisions receive their data only in
 * Flush.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.Utils;
using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.CM.Common.Replication;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Download;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    class Downloader
    {
        internal Downloader(string server)
        {
            if (server == null)
                throw new System.ArgumentNullException("server");

            mServer = server;
            mItemHandler = Plastic.API.GetItemHandler(
                server);

            mDownloader = new FileDownloader(
                ClientConfig.Get().GetDownloadPoolSize(),
                false,
                true,
                null);
        }

        /// <summary>
        /// Revisions using local data are skipped. Exceptions while queuing are stored on the
        /// revision instead of thrown, so one bad revision does not stop the batch.
        /// </summary>
        internal void Download(MethodHistoryRevision rev)
        {
            try
            {
                if (rev.UseLocalData)
                    return;

                DownloadRev(rev);
            }
            catch (System.Exception ex)
            {
                rev.Error = ex.Message;
            }
        }

        internal void Flush()
        {
            mDownloader.DownloadAll();

            IList files = mDownloader.GetDownloadedFileInfos();

            ProcessDownloadedFiles(files);
        }

        void DownloadRev(MethodHistoryRevision rev)
        {
            if (rev.IsDownloaded)
                return;

            // Ids are never removed from mProcessed, so a revision id is queued at most once per
            // instance. If several revision objects share an id, only the first one receives the
            // data.
            if (mProcessed.ContainsKey(rev.Revision.Id))
                return;

            DownloadFileInfo fileInfo = new DownloadFileInfo(
                mServer,
                rev.Revision.RepId,
                rev.Revision.Id,
                rev.Revision.Size,
                rev.Revision.Hash,
                rev.Revision.Type,
                false,
                BaseServices.GetTmpFilePathWithExtension(
                    rev.Extension),
                    false);

            mProcessed.Add(rev.Revision.Id, rev);

            mDownloader.Download(
                mServer,
                rev.Revision.RepId,
                fileInfo,
                mItemHandler);
        }

        void ProcessDownloadedFiles(IList files)
        {
            foreach (DownloadFileInfo file in files)
            {
                if (!mProcessed.ContainsKey(file.RequestedRevId))
                    continue;

                MethodHistoryRevision rev = mProcessed[file.RequestedRevId];

                // The output path is set even when the download failed, and the error is then
                // recorded alongside it.
                rev.SetData(file.outputfile);

                if (!file.IsCorrect)
                    rev.Error = file.error;
            }
        }

        Dictionary<long, MethodHistoryRevision> mProcessed =
            new Dictionary<long, MethodHistoryRevision>();

        FileDownloader mDownloader;
        string mServer;
        IItemHandler mItemHandler;
    }
}
