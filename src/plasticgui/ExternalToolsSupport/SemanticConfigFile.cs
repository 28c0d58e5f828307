/*
 * Reads a text file as a list of arguments, one per line, and can overwrite it with one line built
 * from a SemanticToolInfo. Load trims each line and keeps it unless it is blank or starts with
 * ';', '#' or '['. GetArguments returns a copy of what was kept.
 */
using System.IO;
using System.Collections.Generic;

using Codice.CM.SemanticMerge.Gui.Model;
using System;

namespace Codice.CM.SemanticMerge.Gui
{
    public class SemanticConfigFile
    {
        public SemanticConfigFile(string name)
        {
            mFileName = name;
            mArguments = new List<string>();
        }

        /// <summary>
        /// A missing file leaves the list empty, with no error. The list is never cleared, so a
        /// second Load appends the lines again.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(mFileName))
                return;

            using (StreamReader sr = new StreamReader(mFileName))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    ProcessLine(line.Trim());
                }
            }
        }

        /// <summary>
        /// append: false truncates the file, so earlier contents, comments included, become the
        /// single generated line.
        /// </summary>
        public void Save(SemanticToolInfo info)
        {
            string line = CommandLineInfoParser.GetCommandLineArguments(info);

            using (StreamWriter sw = new StreamWriter(mFileName, append: false))
            {
                sw.WriteLine(line);
            }
        }

        public string[] GetArguments()
        {
            return mArguments.ToArray();
        }

        void ProcessLine(string line)
        {
            if (string.IsNullOrEmpty(line))
                return;

            if (IsComment(line))
                return;

            mArguments.Add(line);
        }

        /// <summary>
        /// ProcessLine has already rejected null and empty lines, so reading line[0] cannot go out
        /// of range.
        /// </summary>
        bool IsComment(string line)
        {
            char c = line[0];
            return (c == ';' || c == '#' || c == '[');
        }

        string mFileName;
        List<string> mArguments;
    }
}
