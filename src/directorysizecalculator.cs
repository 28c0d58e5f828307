/*
 * Totals the bytes of every file under a directory on a worker thread and reports the running
 * figure through updateSize. The recursive walk adds into one long passed by ref, which the
 * progress delegate formats with GetFileSizeStr on each tick. Cancellation and symbolic links are
 * checked once per subdirectory.
 */
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common.Threading;
using Codice.Client.Common;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class DirectorySizeCalculator
    {
        public static void Calculate(
            string path,
            System.Action<string> updateSize,
            IProgressControls progressControls,
            CancelToken cancelToken)
        {
            // Captured by both the worker and the progress delegate, so the display shows the
            // partial sum while the walk runs.
            long totalSize = 0;


            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CalculatingSize));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    CalculateSizeOfDirectory(new DirectoryInfo(path), cancelToken, ref totalSize);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    progressControls.HideProgress();
                },
                /*progressUpdateDelegate*/ delegate
                {
                    updateSize(BaseServices.GetFileSizeStr(totalSize));
                });
        }

        static void CalculateSizeOfDirectory(DirectoryInfo d, CancelToken cancelToken, ref long size) 
        {
            // A path that does not exist adds nothing and raises nothing.
            if (!d.Exists)
            {
                return;
            }

            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                size += fi.Length;
            }

            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                // Cancellation is only checked before descending, so the current directory's files
                // are always counted. A cancelled walk leaves a partial total.
                if (cancelToken.IsCancelled())
                {
                    return;
                }

                // Linked directories are not followed, so their targets are not counted through
                // the link.
                if (Codice.Client.Common.Platform.IsSymlink(di.FullName))
                {
                    continue;
                }

                CalculateSizeOfDirectory(di, cancelToken, ref size);
            }
        }
    }
}
