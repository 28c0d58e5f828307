// Stand-in for FSProtectionConverter of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public static class FSProtectionConverter
    {
        public static string GetUnixPermissionsString(int fsProtection)
        {
            // The unix mode bits, as "rwxr-xr-x".
            const string LETTERS = "rwxrwxrwx";
            char[] result = new char[9];
            for (int i = 0; i < 9; i++)
                result[i] = (fsProtection & (1 << (8 - i))) != 0 ? LETTERS[i] : '-';
            return new string(result);
        }
    }
}
