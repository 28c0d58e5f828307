// Stand-in for WinSEIDInfo of the client core (Codice.CM.SEIDInfo), which is not part of this project.
using System;

namespace Codice.CM.SEIDInfo
{
    public class WinSEIDInfo
    {
        public string GetLocalUserID()
        {
            throw new NotSupportedException("GetLocalUserID is not stood in");
        }
    }
}
