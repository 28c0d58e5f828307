// Stand-in for UserInfo of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;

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
            throw new NotSupportedException("GetSeidFromConfiguration is not stood in");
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

        public SEID GetCurrentSEID()
        {
            return RepositoryServer.Get().GetCurrentUser();
        }

        public string GetNameFromSeidOnDefaultServer(SEID seid)
        {
            return RepositoryServer.Get().GetUserName(seid);
        }

        static readonly UserInfo mInstance = new UserInfo();
    }
}
