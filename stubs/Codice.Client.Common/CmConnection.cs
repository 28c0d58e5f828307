// Stand-in for CmConnection of the client core (Codice.Client.Common): hands out the handlers of the in-process repository server and workspace server.
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.CM.WorkspaceServer;
using Codice.Client.Commands;
using Codice.Client.Common.Connection;
using Codice.Client.Common.WebApi;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class CmConnection
    {
        public static CmConnection Get()
        {
            return mInstance;
        }

        public IWorkspaceTreeHandler GetWorkspaceTreeHandler()
        {
            return mWorkspaceTreeHandler;
        }

        public IWorkspaceHandler GetWorkspaceHandler()
        {
            return new WorkspaceHandler();
        }

        public IInfoHandler GetInfoHandler(string server)
        {
            throw new NotSupportedException("GetInfoHandler is not stood in");
        }

        public ISecurityHandler GetSecurityHandler(string server)
        {
            throw new NotSupportedException("GetSecurityHandler is not stood in");
        }

        public static ulong GetRecvBytes(IItemHandler itemHandler)
        {
            return ItemHandler.GetRecvBytes();
        }

        public IOperationsHandler GetOperationsHandler()
        {
            return new WorkspaceOperationsHandler();
        }

        public IMarkerHandler GetMarkerHandler(string server)
        {
            throw new NotSupportedException("GetMarkerHandler is not stood in");
        }

        public IItemHandler GetItemHandler(string server)
        {
            return new ItemHandler(server);
        }

        public IBranchHandler GetBranchHandler(string server)
        {
            return new BranchHandler(server);
        }

        public IReplicationHandler GetReplicationHandler(string server)
        {
            throw new NotSupportedException("GetReplicationHandler is not stood in");
        }

        public ISelectorHandler GetSelectorHandler()
        {
            throw new NotSupportedException("GetSelectorHandler is not stood in");
        }

        public IRepositoryHandler GetRepositoryHandler(string server)
        {
            return new RepositoryHandler(server);
        }

        public ICacheHandler GetCacheHandler(string proxy, string server)
        {
            throw new NotSupportedException("GetCacheHandler is not stood in");
        }

        public IAttributeHandler GetAttributeHandler(string server)
        {
            throw new NotSupportedException("GetAttributeHandler is not stood in");
        }

        public ICloudDriveWorkspaceHandler GetCloudDriveWorkspaceHandler()
        {
            throw new NotSupportedException("GetCloudDriveWorkspaceHandler is not stood in");
        }

        public ICloudWorkspaceHandler GetCloudWorkspaceHandler(string server)
        {
            throw new NotSupportedException("GetCloudWorkspaceHandler is not stood in");
        }

        public ILockHandler GetLockHandler(string server)
        {
            throw new NotSupportedException("GetLockHandler is not stood in");
        }

        public ITriggerHandler GetTriggerHandler(string server)
        {
            throw new NotSupportedException("GetTriggerHandler is not stood in");
        }

        public ISubscriptionHandler GetSubscriptionHandler(string server)
        {
            throw new NotSupportedException("GetSubscriptionHandler is not stood in");
        }

        public IUnityOrgResolver UnityOrgResolver;

        readonly IWorkspaceTreeHandler mWorkspaceTreeHandler = new WorkspaceTreeHandler();

        static readonly CmConnection mInstance = new CmConnection();

        public IPlasticWebRestApi GetWebRestApiInstance()
        {
            throw new NotSupportedException("GetWebRestApiInstance is not stood in");
        }

        public SEIDWorkingMode GetServerSecurityWorkingMode(string server)
        {
            throw new NotSupportedException("GetServerSecurityWorkingMode is not stood in");
        }

        public void GetSEIDFromServer(string server, string user, string arg2)
        {
            throw new NotSupportedException("GetSEIDFromServer is not stood in");
        }

        public OidcSignInInfo GetOidcSignInUrlFromServer(string server, Guid state)
        {
            throw new NotSupportedException("GetOidcSignInUrlFromServer is not stood in");
        }

        public SamlSignOnInfo GetSamlSignOnInfoFromServer(string server, Guid id)
        {
            throw new NotSupportedException("GetSamlSignOnInfoFromServer is not stood in");
        }

        public Credentials GetRemoteCreds(string server)
        {
            throw new NotSupportedException("GetRemoteCreds is not stood in");
        }

        public bool IsCloud(string server)
        {
            return false;
        }

        public void SetCredsToSolveCloudOrg(string user, string password)
        {
            throw new NotSupportedException("SetCredsToSolveCloudOrg is not stood in");
        }

        public void CleanCredsToSolveCloudOrg()
        {
            throw new NotSupportedException("CleanCredsToSolveCloudOrg is not stood in");
        }

        public void SetUnityOrganizationsSlugData(IList<string> genesisOrgIds, IList<string> slugs)
        {
            throw new NotSupportedException("SetUnityOrganizationsSlugData is not stood in");
        }

        public string BuildWebApiTokenForCloudEditionDefaultUser()
        {
            throw new NotSupportedException("BuildWebApiTokenForCloudEditionDefaultUser is not stood in");
        }

        public string BuildWebApiTokenForCloudEditionForUser(string server, SEIDWorkingMode workingMode, string securityConfig)
        {
            throw new NotSupportedException("BuildWebApiTokenForCloudEditionForUser is not stood in");
        }

        public void SaveAccessToken(string server, string user, string token, string seidData)
        {
            throw new NotSupportedException("SaveAccessToken is not stood in");
        }

        public SEID GetRemoteSEIDForServer(string server)
        {
            return RepositoryServer.Get().GetCurrentUser();
        }
    }
}
