/*
 * Decides whether a diff counts as a big-file diff by passing the file extension and a size to the
 * big-file checker. The first overload returns true at once when the downloader already tracks
 * either side, and otherwise measures the local files. The second overload takes each side's size
 * from the downloader when it reports one, otherwise from the local file, and also returns that
 * maximum to the caller.
 */
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui
{
    public static class BigFileDiffCalculator
    {
        public static bool IsBigFileDiff(
            DiffViewerData diffData,
            IBigFileDownloader bigFileDownloader,
            IBigFileChecker bigFileChecker)
        {
            if (bigFileDownloader != null)
            {
                if (bigFileDownloader.ContainsPath(diffData.Left)
                    || bigFileDownloader.ContainsPath(diffData.Right))
                {
                    return true;
                }
            }

            return bigFileChecker.IsBigFile(
                diffData.Extension,
                FileSizeCalculator.GetMaxFileSize(
                    diffData.Left != null ? diffData.Left.File : null,
                    diffData.Right != null ? diffData.Right.File : null));
        }

        public static bool IsBigFileDiff(
            DiffViewerData diffData,
            IBigFileDownloader bigFileDownloader,
            IBigFileChecker bigFileChecker,
            out long maxFileSize)
        {
            // A missing side yields -1, so when both sides are null the maximum passed to the
            // checker is -1.
            maxFileSize = System.Math.Max(
                GetFileSize(diffData.Left, bigFileDownloader),
                GetFileSize(diffData.Right, bigFileDownloader));

            return bigFileChecker.IsBigFile(diffData.Extension, maxFileSize);
        }

        public static long GetFileSize(
            EntryData diffSide, IBigFileDownloader bigFileDownloader)
        {
            if (diffSide == null)
                return -1;

            long size;
            if (bigFileDownloader != null
                && bigFileDownloader.TryGetDownloadSize(diffSide, out size))
            {
                return size;
            }

            return FileSizeCalculator.GetFileSize(diffSide.File);
        }
    }
}
