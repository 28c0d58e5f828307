// Stand-in for BuildUpdateDownloader of the client core (Codice.Client.GameUI.Update), which is not part of this project.
using System;
using Codice.Client.BaseCommands;
using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.Client.GameUI.Update
{
    public static class BuildUpdateDownloader
    {
        public static IUpdateDownloader ForWorkspace(
            WorkspaceInfo wkInfo, IWorkspaceTreeHandler wkTreeHandler, UpdateProgress progress)
        {
            return new UpdateDownloader(wkInfo);
        }
    }
}
