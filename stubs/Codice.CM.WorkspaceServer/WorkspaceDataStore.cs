// Stand-in for WorkspaceDataStore of the workspace server (Codice.CM.WorkspaceServer): the workspaces of the WorkspaceStore whose metadata is on disk.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceDataStore
    {
        public static WorkspaceDataStore Get()
        {
            return mInstance;
        }

        public List<WorkspaceInfo> GetWorkspaces()
        {
            return new List<WorkspaceInfo>(WorkspaceStore.GetAll());
        }

        public List<WorkspaceInfo> GetWorkspaces(
            string workspacesFile,
            Func<string, string> getInsideWkConfigPath,
            WorkspaceInfo.WorkspaceType workspaceType)
        {
            List<WorkspaceInfo> result = new List<WorkspaceInfo>();

            foreach (WorkspaceInfo wkInfo in WorkspaceStore.GetAll())
            {
                if (Directory.Exists(getInsideWkConfigPath(wkInfo.ClientPath)))
                    result.Add(wkInfo);
            }

            return result;
        }

        static readonly WorkspaceDataStore mInstance = new WorkspaceDataStore();
    }
}
