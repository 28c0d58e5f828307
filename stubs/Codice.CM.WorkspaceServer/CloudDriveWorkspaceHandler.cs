// Stand-in for the Cloud Drive app's workspaces (ICloudDriveWorkspaceHandler): each drive is a workspace under
// clouddrive/<organization>/<drive> of the user's configuration folder.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.CM.Server;
using Codice.Utils;

namespace Codice.CM.WorkspaceServer
{
    public class CloudDriveWorkspaceHandler : ICloudDriveWorkspaceHandler
    {
        public List<WorkspaceInfo> GetCloudDriveWorkspaceList()
        {
            string root = GetDrivesRoot() + Path.DirectorySeparatorChar;

            return new List<WorkspaceInfo>(WorkspaceStore.GetAll()).FindAll(
                wkInfo => wkInfo.ClientPath.StartsWith(root, StringComparison.Ordinal));
        }

        public static void CreateDrive(RepositoryInfo repInfo)
        {
            WorkspaceStore.Create(GetDrivePath(repInfo), repInfo.Name, repInfo.GetRepSpec(), RepositoryData.MAIN_BRANCH);
        }

        public static void DeleteDrive(RepositoryInfo repInfo)
        {
            WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(GetDrivePath(repInfo));
            if (wkInfo == null)
                return;

            WorkspaceStore.Remove(wkInfo);
            Directory.Delete(wkInfo.ClientPath, true);
        }

        static string GetDrivePath(RepositoryInfo repInfo)
        {
            return Path.Combine(GetDrivesRoot(), repInfo.Server, repInfo.Name);
        }

        static string GetDrivesRoot()
        {
            return UserConfigFolder.GetConfigFile("clouddrive");
        }
    }
}
