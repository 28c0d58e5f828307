/*
 * Stores, for each workspace repository spec, the remote repository specs chosen for annotate, in
 * a tab-separated file in the user config folder. Add appends a line unless the pair is already
 * stored, and reads and appends share mLock. mIsChanged starts true, is set by every append and is
 * cleared by GetStoredServers, so IsChanged tells a caller whether its last read may be out of
 * date.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Open
{
    public static class AnnotateOnServerDataStore
    {
        public static void Add(string repToStore, string wkRepSpec)
        {
            List<string> storedServers = DoGetStoredServers(wkRepSpec);

            // Duplicates are checked only among entries for the same workspace spec, because
            // DoGetStoredServers filters by it.
            if (storedServers.Contains(repToStore))
                return;

            string fileLine = GetLineToStore(repToStore, wkRepSpec);

            Append(fileLine);
        }

        public static List<string> GetStoredServers(string wkRepSpec)
        {
            mIsChanged = false;

            return DoGetStoredServers(wkRepSpec);
        }

        public static bool IsChanged()
        {
            return mIsChanged;
        }

        internal static List<string> DoGetStoredServers(string wkRepSpec)
        {
            string fileName = UserConfigFolder.GetConfigFile(ANNOTATE_ON_FILE);

            // If no file exists yet, nothing is stored; the first Append creates the file.
            if (!File.Exists(fileName))
                return new List<string>();

            lock (mLock)
            using (FileStream st = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Read(st, wkRepSpec);
            }
        }

        internal static void Append(string line)
        {
            string fileName = UserConfigFolder.GetConfigFile(ANNOTATE_ON_FILE);

            lock (mLock)
            using (StreamWriter textWriter = new StreamWriter(fileName, true))
            {
                textWriter.WriteLine(line);
            }

            mIsChanged = true;
        }

        static List<string> Read(Stream st, string wkRepSpec)
        {
            List<string> result = new List<string>();

            using (StreamReader textReader = new StreamReader(st))
            {
                string line;
                // Each line is trimmed first. Blank lines and lines starting with "#" are skipped,
                // as are lines that ParseLine rejects and entries for other workspaces.
                while ((line = textReader.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrEmpty(line))
                        continue;

                    if (line.StartsWith("#"))
                        continue;

                    AnnotateServer entry = ParseLine(line);

                    if (entry == null)
                        continue;

                    if (!entry.wkRepSpec.Equals(wkRepSpec))
                        continue;

                    result.Add(entry.remoteRepSpec);
                }
            }

            return result;
        }

        static string GetLineToStore(string repToStore, string wkRepSpec)
        {
            return $"{wkRepSpec}{SEPARATOR}{repToStore}";
        }

        /// <summary>
        /// A line needs exactly two tab-separated fields: "wk\tremote" gives wkRepSpec "wk" and
        /// remoteRepSpec "remote", while a line with two tabs splits into three tokens and returns
        /// null.
        /// </summary>
        static AnnotateServer ParseLine(string line)
        {
            string[] tokens = line.Split(SEPARATOR);

            if (tokens.Length != 2)
                return null;

            AnnotateServer server = new AnnotateServer();
            server.wkRepSpec = tokens[0];
            server.remoteRepSpec = tokens[1];
            return server;
        }

        static bool mIsChanged = true;
        static object mLock = new object();

        class AnnotateServer
        {
            internal string remoteRepSpec;
            internal string wkRepSpec;
        }

        const string ANNOTATE_ON_FILE = "annotate.conf";
        const char SEPARATOR = '\t';
    }
}
