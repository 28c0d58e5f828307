// Stand-in for GetVfsFileState of the client core (Codice.Client.Common.VfsCommunication): the stand-in workspaces
// are plain folders, never dynamic ones, so no file has a virtual file system state.
namespace Codice.Client.Common.VfsCommunication
{
    public static class GetVfsFileState
    {
        public static bool TryGet(string path, out VfsFileState state)
        {
            state = VfsFileState.None;
            return false;
        }
    }
}
