// Stand-in for the cloud service's drive workspaces (ICloudWorkspaceHandler): a drive workspace is a repository of
// the organization, with the users it is shared with; the stand-in also plays the Cloud Drive app, which keeps a
// local workspace for each drive (see CloudDriveWorkspaceHandler).
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Workspaces;
using Codice.CM.Interfaces;
using Codice.CM.WorkspaceServer;

namespace Codice.CM.Server
{
    public class CloudWorkspaceHandler : ICloudWorkspaceHandler
    {
        public CloudWorkspaceHandler(string server)
        {
            mServer = server;
        }

        public RepId CreateWorkspace(string name)
        {
            RepositoryInfo repInfo = RepositoryServer.Get().CreateRepository(mServer, name);

            lock (mShares)
                mShares[GetKey(repInfo.Id)] = new List<WorkspaceShareInfo>();

            CloudDriveWorkspaceHandler.CreateDrive(repInfo);
            return repInfo.Id;
        }

        public void ShareWorkspace(RepId repId, string empty, List<SEID> collaborators, string message)
        {
            lock (mShares)
            {
                List<WorkspaceShareInfo> shares = mShares[GetKey(repId)];
                foreach (SEID collaborator in collaborators)
                {
                    if (shares.Exists(share => share.Collaborator.Equals(collaborator)))
                        continue;

                    WorkspaceShareInfo share = new WorkspaceShareInfo();
                    share.Collaborator = collaborator;
                    shares.Add(share);
                }
            }
        }

        public void DeleteWorkspaceShare(RepId repId, List<SEID> collaborators, string message)
        {
            lock (mShares)
                mShares[GetKey(repId)].RemoveAll(share => collaborators.Contains(share.Collaborator));
        }

        public CloudWorkspaceList ListWorkspaces(ListCloudWorkspacesOptions options, int offset, int limit)
        {
            List<CloudWorkspaceInfo> workspaces = new List<CloudWorkspaceInfo>();

            lock (mShares)
            {
                foreach (KeyValuePair<string, List<WorkspaceShareInfo>> entry in mShares)
                {
                    if (!entry.Key.StartsWith(mServer.ToLowerInvariant() + "/"))
                        continue;

                    CloudWorkspaceInfo workspace = new CloudWorkspaceInfo();
                    workspace.WorkspaceRepository = RepositoryServer.Get().GetRepository(
                        mServer, new RepId(int.Parse(entry.Key.Substring(entry.Key.LastIndexOf('/') + 1)))).Info;
                    workspace.Shares = new List<WorkspaceShareInfo>(entry.Value);
                    workspaces.Add(workspace);
                }
            }

            CloudWorkspaceList result = new CloudWorkspaceList();
            result.Workspaces = workspaces;
            return result;
        }

        public void DeleteWorkspace(RepId repId)
        {
            RepositoryInfo repInfo = RepositoryServer.Get().GetRepository(mServer, repId).Info;

            lock (mShares)
                mShares.Remove(GetKey(repId));

            RepositoryServer.Get().RemoveRepository(repInfo);
            CloudDriveWorkspaceHandler.DeleteDrive(repInfo);
        }

        string GetKey(RepId repId)
        {
            return mServer.ToLowerInvariant() + "/" + repId.Id;
        }

        readonly string mServer;

        static readonly Dictionary<string, List<WorkspaceShareInfo>> mShares =
            new Dictionary<string, List<WorkspaceShareInfo>>();
    }
}
