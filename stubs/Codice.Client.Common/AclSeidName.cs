// Stand-in for AclSeidName of the client core (Codice.Client.Common): the name an ACL shows for a user or group.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class AclSeidName
    {
        public static string GetPrintableSeidName(string server, SEID seid)
        {
            if (seid == null)
                return string.Empty;

            if (seid.Equals(SEIDConsts.EVERYBODY_SEID) || seid.Equals(SEIDConsts.OWNER_SEID))
                return seid.Data;

            return UserInfo.Get().GetNameFromSeidOnServer(server, seid);
        }
    }
}
