// Stand-in for PushResult of the client core's foreign SCM sync (Codice.Foreign): the references the remote
// rejected (reference, reason).
using System.Collections.Generic;

namespace Codice.Foreign
{
    public class PushResult
    {
        public Dictionary<string, string> RejectedReferences = new Dictionary<string, string>();
        public bool AllReferencesRejected;
    }
}
