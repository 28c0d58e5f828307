// Stand-in for CmConnection of the client core (Codice.Client.Common): hands out the handlers of the in-process repository server and workspace server.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.Client.Commands;
using Codice.Client.Common.Connection;
using Codice.Client.Common.WebApi;
using Codice.CM.Server;
using Codice.CM.Common.WebApi;
using Codice.Utils;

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
            return new InfoHandler(server);
        }

        public ISecurityHandler GetSecurityHandler(string server)
        {
            return new SecurityHandler(server);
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
            return new MarkerHandler(server);
        }

        public void InitCallContextWithDefaultUser()
        {
            CmCallContext.Current.Clean();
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
            return new ReplicationHandler(server);
        }

        public ISelectorHandler GetSelectorHandler()
        {
            return new Codice.CM.WorkspaceServer.WorkspaceSelectorHandler();
        }

        public IRepositoryHandler GetRepositoryHandler(string server)
        {
            return new RepositoryHandler(server);
        }

        public ICacheHandler GetCacheHandler(string proxy, string server)
        {
            return new Codice.CM.Server.CacheHandler();
        }

        public IAttributeHandler GetAttributeHandler(string server)
        {
            return new AttributeHandler(server);
        }

        public ICloudDriveWorkspaceHandler GetCloudDriveWorkspaceHandler()
        {
            return new CloudDriveWorkspaceHandler();
        }

        public ICloudWorkspaceHandler GetCloudWorkspaceHandler(string server)
        {
            return new CloudWorkspaceHandler(server);
        }

        public ILockHandler GetLockHandler(string server)
        {
            return new LockHandler(server);
        }

        public ITriggerHandler GetTriggerHandler(string server)
        {
            return new TriggerHandler();
        }

        public ISubscriptionHandler GetSubscriptionHandler(string server)
        {
            return new SubscriptionHandler();
        }

        public IUnityOrgResolver UnityOrgResolver;

        readonly IWorkspaceTreeHandler mWorkspaceTreeHandler = new WorkspaceTreeHandler();

        static readonly CmConnection mInstance = new CmConnection();

        public IPlasticWebRestApi GetWebRestApiInstance()
        {
            return mWebRestApi;
        }

        public SEIDWorkingMode GetServerSecurityWorkingMode(string server)
        {
            return CloudServer.IsCloudServer(server) ?
                SEIDWorkingMode.LDAPWorkingMode : SEIDWorkingMode.NameWorkingMode;
        }

        public void GetSEIDFromServer(string server, string user, string cipheredPassword)
        {
            if (GetServerSecurityWorkingMode(server) != SEIDWorkingMode.LDAPWorkingMode)
                return;

            CloudSettings.User cloudUser = CloudSettings.Load().FindUser(user);

            if (cloudUser == null ||
                cloudUser.Password != CryptoServices.GetDecryptedPassword(cipheredPassword) ||
                !cloudUser.Organizations.Exists(o => string.Equals(o, server, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException(string.Format(
                    "The credentials of '{0}' are not valid on '{1}'.", user, server));
        }

        public OidcSignInInfo GetOidcSignInUrlFromServer(string server, Guid state)
        {
            throw new NotSupportedException("GetOidcSignInUrlFromServer is not stood in");
        }

        public SamlSignOnInfo GetSamlSignOnInfoFromServer(string server, Guid id)
        {
            throw new NotSupportedException("GetSamlSignOnInfoFromServer is not stood in");
        }

        // The in-process server asks for no credentials.
        public Credentials GetRemoteCreds(string server)
        {
            return new Credentials();
        }

        public bool IsCloud(string server)
        {
            return CloudServer.IsCloudServer(server);
        }

        public void SetCredsToSolveCloudOrg(string user, string password)
        {
            mCredsToSolveCloudOrg = user;
        }

        public void CleanCredsToSolveCloudOrg()
        {
            mCredsToSolveCloudOrg = null;
        }

        public void SetUnityOrganizationsSlugData(IList<string> genesisOrgIds, IList<string> slugs)
        {
            lock (mUnityOrganizationSlugs)
            {
                for (int i = 0; i < genesisOrgIds.Count; i++)
                    mUnityOrganizationSlugs[genesisOrgIds[i]] = slugs[i];
            }
        }

        public string BuildWebApiTokenForCloudEditionDefaultUser()
        {
            ClientConfigData data = ClientConfig.Get().GetClientConfigData();
            return BuildWebApiTokenForCloudEditionForUser(
                data.WorkspaceServer, SEIDWorkingModeConverter.GetEnumWorkingMode(data.WorkingMode), data.SecurityConfig);
        }

        public string BuildWebApiTokenForCloudEditionForUser(string server, SEIDWorkingMode workingMode, string securityConfig)
        {
            int separator = (securityConfig ?? string.Empty).IndexOf(':');
            if (separator < 0)
                return null;

            return BuildWebApiBasicCredentials.FromUserPassword(
                securityConfig.Substring(0, separator),
                CryptoServices.GetDecryptedPassword(securityConfig.Substring(separator + 1)));
        }

        public void SaveAccessToken(string server, string user, string token, string seidData)
        {
            lock (mAccessTokens)
                mAccessTokens[server + "/" + user] = token;
        }

        public SEID GetRemoteSEIDForServer(string server)
        {
            return RepositoryServer.Get().GetCurrentUser();
        }

        readonly IPlasticWebRestApi mWebRestApi = new PlasticWebRestApi();
        public bool IsValidServer(string server)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(server ?? string.Empty,
                @"^((ssl|tcp)://)?[^:@/\s]+:\d{1,5}$|^[^@:/\s]+@[^@:/\s]+$|^local$");
        }

        public void RemoveCredentials(string server)
        {
            lock (mAccessTokens)
            {
                List<string> keys = new List<string>(mAccessTokens.Keys);
                foreach (string key in keys)
                {
                    if (key.StartsWith(server + "/", StringComparison.OrdinalIgnoreCase))
                        mAccessTokens.Remove(key);
                }
            }
        }

        public PlasticPipe.BuildPlasticServer GetBuildPlasticServer()
        {
            return new PlasticPipe.BuildPlasticServer();
        }

        // A cloud organization's web server is the web address of the cloud settings.
        public bool TryGetCloudOrganizationRegion(
            string server, out Codice.CM.Common.CloudRegion.CloudOrganizationRegion region)
        {
            region = null;
            string webUrl = CloudSettings.Load().WebUrl;

            if (!IsCloud(server) || string.IsNullOrEmpty(webUrl))
                return false;

            region = new Codice.CM.Common.CloudRegion.CloudOrganizationRegion { WebServer = webUrl };
            return true;
        }

        // The profile's security configuration is "user:ciphered password".
        public Codice.Client.Common.Connection.Credentials GetRemoteCredsForProfile(ServerProfile profile)
        {
            Codice.CM.SEIDInfo.LdapParameters parameters =
                Codice.CM.SEIDInfo.ConvertLdapParameter.FromSecurityConfigString(profile.SecurityConfig);

            SEID user = new SEID(parameters.username);
            user.Password = parameters.password;

            return new Codice.Client.Common.Connection.Credentials { User = user, Mode = profile.WorkingMode };
        }

        public ProfileManager GetProfileManager()
        {
            return mProfileManager;
        }

        string mCredsToSolveCloudOrg;

        readonly ProfileManager mProfileManager = new ProfileManager();
        readonly Dictionary<string, string> mUnityOrganizationSlugs = new Dictionary<string, string>();
        readonly Dictionary<string, string> mAccessTokens = new Dictionary<string, string>();

        public void DeleteAccessToken(string server, string user)
        {
            if (user == null)
            {
                RemoveCredentials(server);
                return;
            }

            lock (mAccessTokens)
                mAccessTokens.Remove(server + "/" + user);
        }
    }
}
