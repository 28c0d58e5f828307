// Stand-in for PendingChangesException of the client core (Codice.Client.Commands): an operation refused because the
// workspace has pending changes.
using System;

namespace Codice.Client.Commands
{
    public class PendingChangesException : Exception
    {
        public PendingChangesException(string message)
            : base(message)
        {
        }
    }
}
