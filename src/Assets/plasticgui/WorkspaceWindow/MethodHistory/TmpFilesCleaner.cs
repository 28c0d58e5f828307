/*
 * Deletes the temporary files downloaded for method-history revisions on a separate thread, so the
 * caller does not wait for the deletions.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    internal class TmpFilesCleaner
    {
        internal TmpFilesCleaner(List<MethodHistoryRevision> revs)
        {
            mRevs = revs;
        }

        internal void AsyncRemoveTmpFiles()
        {
            // With no revisions, no thread is started.
            if (mRevs == null || mRevs.Count == 0)
                return;

            // The thread iterates the same list object held since construction. If that list is
            // changed during the run, the foreach throws and the catch below ends the cleanup.
            System.Threading.Thread cleanerThread = PlasticThreadFactory.CreateNewThread(
                RemoveTmpFiles, "Cleaner thread");

            cleanerThread.Start();
        }

        void RemoveTmpFiles()
        {
            // Any exception stops the loop silently, and the remaining files stay on disk.
            try
            {
                foreach (MethodHistoryRevision rev in mRevs)
                {
                    // Revisions that were never downloaded have no files to remove.
                    if (!rev.IsDownloaded)
                        continue;

                    // A revision using local data points at the workspace file itself, so only its
                    // method data file, when present, is deleted.
                    if (!rev.UseLocalData)
                        BaseServices.DeleteTmpFile(rev.DataPath);

                    if (!rev.HasMethodData)
                        continue;

                    BaseServices.DeleteTmpFile(rev.MethodDataPath);
                }
            }
            catch
            {
            }
        }

        List<MethodHistoryRevision> mRevs;
    }
}
