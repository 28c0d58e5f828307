// Stand-in for IWatcherFsReader of the client core (Codice.Client.Common.FsNodeReaders), which is not part of this project.
namespace Codice.Client.Common.FsNodeReaders
{
    public interface IWatcherFsReader
    {
        bool IsWatchLimitReached();
    }
}
