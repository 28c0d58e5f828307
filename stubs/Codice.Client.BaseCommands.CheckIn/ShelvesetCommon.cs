// Stand-in for ShelvesetCommon of the client core (Codice.Client.BaseCommands.CheckIn), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;

namespace Codice.Client.BaseCommands.CheckIn
{
    public static class ShelvesetCommon
    {
        public static CheckinResult RunShelveOperation(WorkspaceInfo wkInfo, CheckinParams parameters, List<string> localPathsToInclude, ICmdNotifier notifier)
        {
            throw new NotSupportedException("RunShelveOperation is not stood in");
        }
    }
}
