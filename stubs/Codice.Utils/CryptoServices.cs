// Stand-in for CryptoServices of the client core (Codice.Utils), which is not part of this project.
using System;

namespace Codice.Utils
{
    public static class CryptoServices
    {
        public static string GetCipherPassword(string password)
        {
            throw new NotSupportedException("GetCipherPassword is not stood in");
        }

        public static string GetOneWayCipherPassword(string password, bool bIsFIPSCompliant)
        {
            throw new NotSupportedException("GetOneWayCipherPassword is not stood in");
        }
    }
}
