// Stand-in for PartialConfigureCmdImpl of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public class PartialConfigureCmdImpl
    {
        public void PartialConfigure(WorkspaceInfo wkInfo, bool bRecursive, List<ConfiguredPath> filePaths, bool bFullyChecked)
        {
            throw new NotSupportedException("PartialConfigure is not stood in");
        }

        public PartialConfigureCmdImpl(ICmdNotifier notifier, UpdateProgress progress)
        {
        }
    }
}
