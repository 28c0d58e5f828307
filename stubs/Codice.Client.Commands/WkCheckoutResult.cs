// Stand-in for WkCheckoutResult of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    public class WkCheckoutResult
    {
        public bool HasTriggerFailed;

        public Exception AfterTriggerException;
    }
}
