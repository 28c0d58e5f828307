// Stand-in for PartialConfigureCmdImpl of the client core (Codice.Client.BaseCommands): loads the checked paths of
// a partial (Gluon) workspace as they are on the head of its branch.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands
{
    public class PartialConfigureCmdImpl
    {
        public void PartialConfigure(WorkspaceInfo wkInfo, bool bRecursive, List<ConfiguredPath> filePaths, bool bFullyChecked)
        {
            List<string> paths = new List<string>();

            foreach (ConfiguredPath configuredPath in filePaths)
            {
                if (!configuredPath.IsChecked)
                    continue;

                string path = WorkspaceContent.GetLocalPath(wkInfo, configuredPath.Path);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                paths.Add(path);
            }

            new BaseCommandsImpl().PartialUpdate(wkInfo, paths);
        }

        public PartialConfigureCmdImpl(ICmdNotifier notifier, UpdateProgress progress)
        {
        }
    }
}
