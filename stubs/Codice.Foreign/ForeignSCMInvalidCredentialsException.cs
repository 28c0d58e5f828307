// Stand-in for ForeignSCMInvalidCredentialsException of the client core (Codice.Foreign): the remote refused
// the credentials.
using System;

namespace Codice.Foreign
{
    public class ForeignSCMInvalidCredentialsException : Exception
    {
        public ForeignSCMInvalidCredentialsException(string message) : base(message)
        {
        }
    }
}
