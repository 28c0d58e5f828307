// Stand-in for LocalChangesApplierResult of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class LocalChangesApplierResult
    {
        public List<ErrorMessage> IgnoredErrors = new List<ErrorMessage>();

        public List<string> PendingChangesPaths = new List<string>();

        public List<string> SkippedLocks;
    }
}
