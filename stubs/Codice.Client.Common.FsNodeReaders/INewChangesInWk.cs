// Stand-in for INewChangesInWk of the client core (Codice.Client.Common.FsNodeReaders): tells whether the workspace changed on disk since last asked.
namespace Codice.Client.Common.FsNodeReaders
{
    public interface INewChangesInWk
    {
        bool Detected();
    }
}
