/*
 * Turns a list of node keys into one setting string and back. Each key is UTF-8 encoded and
 * converted to Base64 before the keys are joined with ';'. The Base64 alphabet has no ';', so keys
 * that contain the separator survive the round trip. ToList reverses the process and silently
 * drops any entry that is not valid Base64.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Utils;

namespace PlasticGui
{
    public static class ConvertNodeKeysSetting
    {
        public static string ToString(List<string> nodeKeys)
        {
            // A null list is stored as the empty string.
            if (nodeKeys == null)
                return string.Empty;

            List<string> encodedKeys = new List<string>();

            foreach (string nodeKey in nodeKeys)
                encodedKeys.Add(Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(nodeKey)));

            return ConvertSetting.ToString(encodedKeys, SEPARATOR);
        }

        public static List<string> ToList(string value)
        {
            List<string> hashList = new List<string>();

            foreach (string encodedKey in ConvertSetting.ToList(value, SEPARATOR))
            {
                // Entries that fail to decode are skipped rather than failing the whole list.
                if (!TryDecode(encodedKey, out string nodeKey))
                    continue;

                hashList.Add(nodeKey);
            }

            return hashList;
        }

        static bool TryDecode(string encodedKey, out string nodeKey)
        {
            try
            {
                nodeKey = Encoding.UTF8.GetString(
                    Convert.FromBase64String(encodedKey));
                return true;
            }
            catch (FormatException)
            {
                nodeKey = null;
                return false;
            }
        }

        const string SEPARATOR = ";";
    }
}
