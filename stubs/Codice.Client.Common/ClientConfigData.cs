// Stand-in for ClientConfigData of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Selectors;
using Codice.CM.Common.Serialization.Replication;
using Codice.CM.Common.Tree;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Common.Workspaces;
using Codice.CM.Interfaces;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Acl;
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.IssueTracker;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common.Connection;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Locks;
using Codice.Client.IssueTracker;
using Codice.Utils;

namespace Codice.Client.Common
{
    public class ClientConfigData
    {
        public string FindOutputDateFormat = "yyyy-MM-dd HH:mm:ss";

        public static void SaveDefaultWorkspace(string wkPath)
        {
            throw new NotSupportedException("SaveDefaultWorkspace is not stood in");
        }

        public bool CheckFileContentForChanged;

        public void SetCheckFileContentForChanged(bool value)
        {
            CheckFileContentForChanged = value;
        }

        public void SetKeepFilesAsReadOnly(bool value)
        {
            throw new NotSupportedException("SetKeepFilesAsReadOnly is not stood in");
        }
    }
}
