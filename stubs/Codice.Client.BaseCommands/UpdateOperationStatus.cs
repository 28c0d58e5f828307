// Stand-in for UpdateOperationStatus of the client core (Codice.Client.BaseCommands): how far an update is.
namespace Codice.Client.BaseCommands
{
    public class UpdateOperationStatus
    {
        public bool IsCalculating;
        public long TotalFiles;
        public long UpdatedFiles;
        public long TotalSize;
        public long UpdatedSize;
        public bool IsFinished;
    }
}
