// Stand-in for WorkspaceDataStore of the workspace server (Codice.CM.WorkspaceServer): the workspaces of a
// plastic.workspaces list, as WorkspaceStore keeps them.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceDataStore
    {
        public static WorkspaceDataStore Get()
        {
            return mInstance;
        }

        public List<WorkspaceInfo> GetWorkspaces(
            string listFile,
            Func<string, string> getInsideWkConfigPath,
            WorkspaceInfo.WorkspaceType type)
        {
            return new List<WorkspaceInfo>(WorkspaceStore.GetAll());
        }

        static readonly WorkspaceDataStore mInstance = new WorkspaceDataStore();
    }
}
