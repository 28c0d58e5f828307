// Stand-in for CryptoServices of the client core (Codice.Utils): passwords kept in .conf files are encoded, not encrypted.
using System;

namespace Codice.Utils
{
    public static class CryptoServices
    {
        public static string GetCipherPassword(string password)
        {
            return CIPHER_PREFIX + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
        }

        public static string GetDecryptedPassword(string cipherPassword)
        {
            if (cipherPassword == null || !cipherPassword.StartsWith(CIPHER_PREFIX, StringComparison.Ordinal))
                return cipherPassword;

            return System.Text.Encoding.UTF8.GetString(
                Convert.FromBase64String(cipherPassword.Substring(CIPHER_PREFIX.Length)));
        }

        public static string GetEncryptedPassword(string password)
        {
            return GetCipherPassword(password);
        }

        public static string GetOneWayCipherPassword(string password, bool bIsFIPSCompliant)
        {
            // This stub always throws NotSupportedException here, while the client core's method
            // returns a one-way cipher of the password.
            throw new NotSupportedException("GetOneWayCipherPassword is not stood in");
        }

        const string CIPHER_PREFIX = "|SoC|";
    }
}
