/*
 * Collects, for each side of a diff, the size to show and whether that side still has to be
 * downloaded. Sizes come from the same lookup as BigFileDiffCalculator, so a size reported by the
 * downloader wins over the local file.
 */
namespace MergetoolGui
{
    public struct BigFileDisplayData
    {
        public long LeftSize;
        public long RightSize;
        public bool LeftNeedsDownload;
        public bool RightNeedsDownload;

        public static BigFileDisplayData Build(
            Codice.CM.Client.Differences.Graphic.DiffViewerData diffData,
            Codice.CM.Client.Differences.IBigFileDownloader bigFileDownloader)
        {
            return new BigFileDisplayData
            {
                LeftSize = BigFileDiffCalculator.GetFileSize(diffData.Left, bigFileDownloader),
                RightSize = BigFileDiffCalculator.GetFileSize(diffData.Right, bigFileDownloader),
                LeftNeedsDownload = NeedsDownload(diffData.Left, bigFileDownloader),
                RightNeedsDownload = NeedsDownload(diffData.Right, bigFileDownloader)
            };
        }

        static bool NeedsDownload(
            Codice.CM.Client.Differences.Graphic.EntryData entry,
            Codice.CM.Client.Differences.IBigFileDownloader bigFileDownloader)
        {
            if (bigFileDownloader == null)
                return false;

            if (entry == null)
                return false;

            // A purged entry needs a download even if the downloader does not track its path, but
            // only when a downloader exists.
            if (entry.IsPurged)
                return true;

            return bigFileDownloader.ContainsPath(entry);
        }
    }
}
