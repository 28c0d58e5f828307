// Stand-in for FSProtectionConverter of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public static class FSProtectionConverter
    {
        public static string GetUnixPermissionsString(int fsProtection)
        {
            throw new NotSupportedException("GetUnixPermissionsString is not stood in");
        }
    }
}
