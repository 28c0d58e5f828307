// Stand-in for the product's client core (Codice.Client.Common): file encoding detection.
using System;
using System.IO;
using System.Text;

namespace Codice.Client.Common
{
    public static class EncodingManager
    {
        public static Encoding DefaultEncoding = new UTF8Encoding(false);

        public static Encoding GetEncoding(string path)
        {
            if (!File.Exists(path))
                return null;

            byte[] head = new byte[4];
            int read;
            using (FileStream stream = File.OpenRead(path))
                read = stream.Read(head, 0, head.Length);

            foreach (Encoding encoding in BomEncodings)
            {
                byte[] bom = encoding.GetPreamble();
                if (read < bom.Length)
                    continue;

                bool match = true;
                for (int i = 0; i < bom.Length; i++)
                    match &= head[i] == bom[i];

                if (match)
                    return encoding;
            }

            return null;
        }

        public static string GetTypeFromEncoding(Encoding encoding)
        {
            return encoding == null ? NONE : encoding.WebName;
        }

        // Null for "none" or an empty name; an unknown name throws.
        public static Encoding GetEncodingFromType(string type)
        {
            if (string.IsNullOrEmpty(type) || type == NONE)
                return null;

            return Encoding.GetEncoding(type);
        }

        const string NONE = "none";

        static readonly Encoding[] BomEncodings = new Encoding[] {
            new UTF32Encoding(false, true), new UTF8Encoding(true),
            new UnicodeEncoding(false, true), new UnicodeEncoding(true, true) };
    }
}
