// Stand-in for WorkspaceTreeLoader of the client core (Codice.Client.Commands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands.Tree;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;

using Codice.CM.WorkspaceServer;

namespace Codice.Client.Commands
{
    public static class WorkspaceTreeLoader
    {
        public static TreeChangedNode UnsafeGetInternalChangedTree(WorkspaceInfo wkInfo)
        {
            TreeChangedNode result = new TreeChangedNode();
            foreach (Codice.Client.BaseCommands.ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted |
                WorkspaceStatusOptions.FindPrivates | WorkspaceStatusOptions.CalculateLocalMoves))
            {
                result.ChangedPaths.Add(WorkspaceContent.GetServerPath(wkInfo, change.Path));
                if (change.OldPath != null)
                    result.ChangedPaths.Add(WorkspaceContent.GetServerPath(wkInfo, change.OldPath));
            }
            return result;
        }

        public static ConfigurationTreeNode GetRoot(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetRoot is not stood in");
        }

        public static List<ConfigurationTreeNode> GetChildren(WorkspaceInfo wkInfo, MountPoint mount, string path, bool bOnlyControlled, FsReader fsReader)
        {
            throw new NotSupportedException("GetChildren is not stood in");
        }
    }
}
