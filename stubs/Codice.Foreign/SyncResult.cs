// Stand-in for SyncResult of the client core's foreign SCM sync (Codice.Foreign): what a finished sync did.
namespace Codice.Foreign
{
    public class SyncResult
    {
        public PushResult PushResult;
    }
}
