// Stand-in for CmClientException of the client core (Codice.Client.Common): an error of the client named by a message key.
using System;

namespace Codice.Client.Common
{
    public class CmClientException : Exception
    {
        public CmClientException(string key, params object[] args)
            : base(string.Format("{0}: {1}", key, string.Join(", ", args)))
        {
        }

        public CmClientException(Exception innerException, string key, params object[] args)
            : base(string.Format("{0}: {1}", key, string.Join(", ", args)), innerException)
        {
        }
    }
}
