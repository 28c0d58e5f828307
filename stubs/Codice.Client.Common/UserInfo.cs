// Stand-in for UserInfo of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Utils;

namespace Codice.Client.Common
{
    public class UserInfo
    {
        public static UserInfo Get()
        {
            return mInstance;
        }

        public static SEID GetSeidFromConfiguration(string server, SEIDWorkingMode workingMode, string securityConfig, CmConnection connection)
        {
            return RepositoryServer.Get().GetCurrentUser();
        }

        public bool IsCurrentUserAdministrator()
        {
            return CmConnection.Get().GetSecurityHandler(
                ClientConfig.Get().GetWorkspaceServer()).IsAdministrator(GetCurrentSEID());
        }

        public SEID GetCurrentSEID()
        {
            return RepositoryServer.Get().GetCurrentUser();
        }

        public List<ResolvedUser> ResolveUserNamesOnServer(string server, List<SEID> seids)
        {
            List<ResolvedUser> result = new List<ResolvedUser>();
            foreach (SEID seid in seids)
                result.Add(new ResolvedUser(seid, GetNameFromSeidOnServer(server, seid)));
            return result;
        }

        public string GetNameFromSeidOnServer(string server, SEID seid)
        {
            return RepositoryServer.Get().GetUserName(seid);
        }

        public string GetNameFromSeidOnDefaultServer(SEID seid)
        {
            return RepositoryServer.Get().GetUserName(seid);
        }

        static readonly UserInfo mInstance = new UserInfo();

        // The user and the encoded password, for the working modes that take them; empty for the others.
        public static string GetSecurityConfigStr(SEIDWorkingMode workingMode, string user, string password)
        {
            switch (workingMode)
            {
                case SEIDWorkingMode.UPWorkingMode:
                case SEIDWorkingMode.LDAPWorkingMode:
                    return user + ":" + CryptoServices.GetCipherPassword(password ?? string.Empty);
                case SEIDWorkingMode.SSOWorkingMode:
                case SEIDWorkingMode.OIDCWorkingMode:
                case SEIDWorkingMode.SAMLWorkingMode:
                case SEIDWorkingMode.ExternalSSOWorkingMode:
                    return user;
                default:
                    return string.Empty;
            }
        }
    }
}
