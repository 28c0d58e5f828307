// Stand-in for VfsFileState of the client core (Codice.Client.Common.VfsCommunication): the state of a file of a
// dynamic (virtual file system) workspace.
namespace Codice.Client.Common.VfsCommunication
{
    public enum VfsFileState
    {
        None
    }
}
