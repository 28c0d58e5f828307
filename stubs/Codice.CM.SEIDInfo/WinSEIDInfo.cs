// Stand-in for WinSEIDInfo of the client core (Codice.CM.SEIDInfo), which is not part of this project.
using System;

namespace Codice.CM.SEIDInfo
{
    public class WinSEIDInfo
    {
        public string GetLocalUserID()
        {
            // The user of the process, as the machine knows it.
            return Environment.UserDomainName + "\\" + Environment.UserName;
        }
    }
}
