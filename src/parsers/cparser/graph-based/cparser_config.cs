/*
 * Reads an INI-style parser config file and turns it into libclang command-line arguments. Load
 * scans lines and switches the current section on bracketed lines, compared case-insensitively.
 * Other lines go to the macro or include list; blank lines, lines starting with ';' and lines
 * outside a known section are ignored. ToArguments then writes the collected macros to a temporary
 * header passed with -imacros and appends each include path as an -I argument. Load must run
 * before ToArguments; otherwise the lists are empty and it returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Codice.CM.SemanticMerge
{
    internal class CParserConfig
    {
        enum SectionType {
            Unknown = 0,
            Macro = 1,
            Include = 2 
        };

        List<string> mMacros;
        List<string> mIncludeArguments;

        string mConfigFileName;

        /// <summary>
        /// The option prefix is joined directly to its path with no space between them.
        /// </summary>
        const string MACRO_ARG = "-imacros";
        const string INCLUDE_ARG = "-I";
        const char SEMICOLON_CHAR = ';';

        const string MACRO_SECTION = "Macros"; 
        const string INCLUDE_SECTION = "Includes"; 

        const string SECTION_START_CHAR = "[";
        const string SECTION_END_CHAR = "]";

        const string PARSER_CONFIG_FILE = "csemanticparser.conf";

        internal CParserConfig()
        { 
            mMacros = new List<string>();
            mIncludeArguments = new List<string>();
            mConfigFileName = GetParserConfigFileName();
        }

        internal void Load()
        { 
            if (!File.Exists(mConfigFileName))
                return;

            using (StreamReader reader = new StreamReader(mConfigFileName))
            {
                string line;

                SectionType currentSectionType = SectionType.Unknown;

                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (IsSectionLine(line))
                    {
                        // Any bracketed line resets the section, even one with an unknown name, so
                        // lines after it are skipped until a known section appears.
                        currentSectionType = GetSectionType(line);
                        continue;
                    }

                    ProcessLine(currentSectionType, line);
                }
            }
        }

        internal string[] ToArguments()
        {
            // Null, not an empty array, signals that no extra clang arguments are configured.
            if (!HasArguments())
                return null;

            List<string> clangArgs = new List<string>();

            if (HasMacroArgument())
                clangArgs.Add(BuildMacroArgument());

            if (HasIncludeArguments())
                clangArgs.AddRange(mIncludeArguments);

            return clangArgs.ToArray();
        }

        string BuildMacroArgument()
        {
            if (!HasMacroArgument())
                return string.Empty;

            // Each call writes a new temporary header containing one macro line per entry, in file
            // order.
            string tmpHeaderFile = TmpFSHelper.GetTmpFilePathWithExtension(".h");

            File.WriteAllLines(tmpHeaderFile, mMacros.ToArray());

            return string.Format("{0}{1}", MACRO_ARG, tmpHeaderFile);
        }

        SectionType GetSectionType(
            string line)
        {
            if (AreEqualSection(MACRO_SECTION, line))
                return SectionType.Macro;

            if (AreEqualSection(INCLUDE_SECTION, line))
                return SectionType.Include;

            return SectionType.Unknown;
        }

        void ProcessLine(SectionType type, string line)
        {
            if (string.IsNullOrEmpty(line))
                return;

            if (IsComment(line))
                return;

            if(type == SectionType.Macro)
                mMacros.Add(line);

            // Example: the line "include" in the Includes section becomes "-Iinclude".
            if(type == SectionType.Include)
                mIncludeArguments.Add(INCLUDE_ARG + line);
        }

        string GetParserConfigFileName()
        {
            return Config.GetConfigFileName(PARSER_CONFIG_FILE);
        }

        string GetSectionName(string name) 
        {
            return string.Format("{0}{1}{2}", SECTION_START_CHAR, name, SECTION_END_CHAR);
        }

        bool IsSectionLine(string line)
        {
            return line.StartsWith(SECTION_START_CHAR) && 
                line.EndsWith(SECTION_END_CHAR);
        }

        bool AreEqualSection(string section, string line)
        {
            // Both sides are lowercased, so "[MACROS]" and "[macros]" both select the macro
            // section.
            return GetSectionName(section).ToLower() == line.ToLower();
        }

        bool IsComment(string line)
        {
            // Reading the first character relies on ProcessLine having rejected empty lines before
            // calling this.
            char first = line[0];
            return first == SEMICOLON_CHAR;
        }

        bool HasArguments()
        {
            return HasMacroArgument() || HasIncludeArguments();
        }

        bool HasMacroArgument()
        {
            return mMacros.Count > 0;
        }

        bool HasIncludeArguments()
        {
            return mIncludeArguments.Count > 0;
        }
    }
}
