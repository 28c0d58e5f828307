// Stand-in for AttributeDefaultValues of the client core (Codice.Client.Common): the "default: a, b, c" line of an
// attribute's comment that lists the values offered for it.
using System;
using System.Collections.Generic;

namespace Codice.Client.Common
{
    public static class AttributeDefaultValues
    {
        public static bool HasDefaultMarker(string comment)
        {
            return FindDefaultLine(comment) != null;
        }

        public static string[] Parse(string comment)
        {
            string line = FindDefaultLine(comment);
            if (line == null)
                return new string[0];

            List<string> result = new List<string>();
            foreach (string value in line.Substring(DEFAULT_MARKER.Length).Split(','))
            {
                string trimmed = value.Trim().Trim('"');
                if (trimmed.Length > 0)
                    result.Add(trimmed);
            }
            return result.ToArray();
        }

        static string FindDefaultLine(string comment)
        {
            if (string.IsNullOrEmpty(comment))
                return null;

            foreach (string line in comment.Split('\n'))
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith(DEFAULT_MARKER, StringComparison.OrdinalIgnoreCase))
                    return trimmed;
            }
            return null;
        }

        const string DEFAULT_MARKER = "default:";
    }
}
