// Stand-in for HelpKeyLoader of the client core (Codice.Utils): reads entries of a help text file. An entry starts
// with a "== KEY ==" line; its "title: " line gives the title, a "reference: OTHERKEY" line makes it use the text
// of OTHERKEY, and the other lines up to the next entry are the text.
using System;
using System.Collections.Generic;
using System.IO;

namespace Codice.Utils
{
    public static class HelpKeyLoader
    {
        public static bool TryLoadKey(string file, string key, out string contents)
        {
            List<string> lines = ReadEntry(file, key);
            contents = lines == null ? null : string.Join("\n", lines.FindAll(
                line => !IsField(line, TITLE) && !IsField(line, REFERENCE))).Trim('\n');
            return lines != null;
        }

        public static string LoadReferenceFromKey(string file, string key)
        {
            return LoadField(file, key, REFERENCE);
        }

        public static string LoadTitleFromKey(string file, string key)
        {
            return LoadField(file, key, TITLE);
        }

        static string LoadField(string file, string key, string field)
        {
            List<string> lines = ReadEntry(file, key);
            string line = lines == null ? null : lines.Find(l => IsField(l, field));
            return line == null ? string.Empty : line.Substring(field.Length).Trim();
        }

        static bool IsField(string line, string field)
        {
            return line.StartsWith(field, StringComparison.Ordinal);
        }

        static List<string> ReadEntry(string file, string key)
        {
            if (!File.Exists(file))
                return null;

            List<string> result = null;

            foreach (string line in File.ReadAllLines(file))
            {
                string trimmed = line.Trim();
                bool isHeader = trimmed.StartsWith("== ") && trimmed.EndsWith(" ==");

                if (isHeader && result != null)
                    break;

                if (isHeader)
                {
                    if (trimmed.Substring(3, trimmed.Length - 6).Trim() == key)
                        result = new List<string>();
                    continue;
                }

                if (result != null)
                    result.Add(line);
            }

            return result;
        }

        const string TITLE = "title:";
        const string REFERENCE = "reference:";
    }
}
