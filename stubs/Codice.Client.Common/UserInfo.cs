// Stand-in for UserInfo of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class UserInfo
    {
        public static UserInfo Get()
        {
            throw new NotSupportedException("Get is not stood in");
        }

        public static SEID GetSeidFromConfiguration(string server, SEIDWorkingMode workingMode, string securityConfig, CmConnection connection)
        {
            throw new NotSupportedException("GetSeidFromConfiguration is not stood in");
        }

        public List<ResolvedUser> ResolveUserNamesOnServer(string server, List<SEID> seids)
        {
            throw new NotSupportedException("ResolveUserNamesOnServer is not stood in");
        }

        public string GetNameFromSeidOnServer(string server, SEID seid)
        {
            throw new NotSupportedException("GetNameFromSeidOnServer is not stood in");
        }
    }
}
