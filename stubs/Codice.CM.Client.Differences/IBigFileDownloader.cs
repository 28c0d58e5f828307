// Stand-in for the diff library's downloader of big revisions (Codice.CM.Client.Differences): sides still to be downloaded.
using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.Client.Differences
{
    public interface IBigFileDownloader
    {
        bool ContainsPath(EntryData entry);
        bool TryGetDownloadSize(EntryData entry, out long size);
    }
}
