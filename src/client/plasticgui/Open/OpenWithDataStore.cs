/*
 * Saves and loads the user's Open with program list as a text file in the user config folder, one
 * program per line in the form [Header|Shortcut] "Path" Arguments. Save rewrites the whole file
 * from the in-memory list. GetOpenWithOptions parses each line with a regex and drops any line
 * that does not give a header, a path and arguments. Both operations share mLock.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Open
{
    public class OpenWithProgram
    {
        public string Header;
        public string Path;
        public string Shortcut;

        public void SetShortcut(string shortcut)
        {
            Shortcut = shortcut;
        }

        /// <summary>
        /// Default argument template for new entries; entries read from the file always take the
        /// arguments from their line instead.
        /// </summary>
        public string Arguments = "@file";
    }

    public static class OpenWithDataStore
    {
        public static void Save(IList<OpenWithProgram> inMemoryConfig)
        {
            string fileName = UserConfigFolder.GetConfigFile(OPEN_WITH_FILE);

            // Passing false opens the file for overwriting, so any entry missing from
            // inMemoryConfig is removed from the file.
            lock (mLock)
            using (StreamWriter textWriter = new StreamWriter(fileName, false))
            {
                foreach (OpenWithProgram option in inMemoryConfig)
                {
                    textWriter.WriteLine(GetLineForEntry(option));
                }
            }
        }

        public static IList<OpenWithProgram> GetOpenWithOptions()
        {
            string fileName = UserConfigFolder.GetConfigFile(OPEN_WITH_FILE);

            if (!File.Exists(fileName))
                return new List<OpenWithProgram>();

            lock (mLock)
                using (FileStream st = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return Read(st);
                }
        }

        static string GetLineForEntry(OpenWithProgram item)
        {
            return string.Format(
                "[{0}{1}{2}] \"{3}\" {4}", 
                item.Header,
                ITEM_PROPERTIES_SEPARATOR, 
                item.Shortcut,
                item.Path, 
                item.Arguments);
        }

        static IList<OpenWithProgram> Read(Stream st)
        {
            List<OpenWithProgram> result = new List<OpenWithProgram>();

            using (StreamReader textReader = new StreamReader(st))
            {
                string line;
                while ((line = textReader.ReadLine()) != null)
                {
                    OpenWithProgram loadedProgram = GetProgramFromLine(line);
                    if (loadedProgram == null)
                        continue;

                    result.Add(loadedProgram);
                }
            }

            return result;
        }

        static OpenWithProgram GetProgramFromLine(string line)
        {
            OpenWithProgram openWithProgram = new OpenWithProgram();

            // Group 1 is everything inside the brackets, group 2 is the quoted path, which cannot
            // contain quotes, and group 3 is the rest of the line after the following space.
            Regex myRegex = new Regex("\\[(.*)\\] \\\"([^\"]*)\\\" (.*)");
            Match toolMatches = myRegex.Match(line);

            string headerWithProperties = toolMatches.Groups[TOOL_HEADER_AND_OTHER_PROPERTIES_GROUP].Value;

            // A line that does not match the pattern leaves every group empty, so it is rejected
            // here.
            if (string.IsNullOrEmpty(headerWithProperties))
                return null;

            string[] headerAndShortcut = headerWithProperties.Split(ITEM_PROPERTIES_SEPARATOR);
            
            // A header with no "|" leaves Shortcut null, and any fields after the second are
            // ignored.
            openWithProgram.Header = headerAndShortcut[HEADER];

            if (headerAndShortcut.Length > 1)
                openWithProgram.SetShortcut(headerAndShortcut[SHORTCUT]);

            openWithProgram.Path = toolMatches.Groups[EXECUTABLE_GROUP].Value;

            if (string.IsNullOrEmpty(openWithProgram.Path))
                return null;

            openWithProgram.Arguments = toolMatches.Groups[ARGUMENTS_GROUP].Value;

            // A line with nothing after the quoted path is rejected; it does not fall back to
            // "@file".
            if (string.IsNullOrEmpty(openWithProgram.Arguments))
                return null;

            return openWithProgram;
        }

        static object mLock = new object();

        const string OPEN_WITH_FILE = "openwith.conf";
        const char ITEM_PROPERTIES_SEPARATOR = '|';

        const int TOOL_HEADER_AND_OTHER_PROPERTIES_GROUP = 1;
        const int EXECUTABLE_GROUP = 2;
        const int ARGUMENTS_GROUP = 3;

        const int HEADER = 0;
        const int SHORTCUT = 1;
    }
}
