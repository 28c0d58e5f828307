/*
 * Reads the user's languages.conf from the syntax-highlight subfolder and turns it into a
 * case-insensitive map from extension to Language, which LanguageString.FromExtension consults
 * before its built-in table.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Utils;

namespace XDiffGui.Options
{
    internal class LanguageDefinitionConfiguration
    {
        public static Dictionary<string, Language> Load()
        {
            Dictionary<string, Language> result = 
                new Dictionary<string, Language>(StringComparer.OrdinalIgnoreCase);

            string configPath = GetConfigFileFullPath();

            if (!File.Exists(configPath))
                return result;

            using (StreamReader reader = new StreamReader(configPath))
            {
                string line;
                // Lines starting with '#' in the first column are skipped, as are unparsable lines
                // such as blank ones. A later line for the same extension replaces an earlier one,
                // and unknown language names are stored as PlainText.
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("#"))
                        continue;

                    CustomLanguageDefinition langDefinition = CustomLanguageDefinition.Parse(line);

                    if (langDefinition == null)
                        continue;

                    result[langDefinition.Extension] = LanguageString.FromString(langDefinition.Language);
                }
            }

            return result;
        }

        static string GetConfigFileFullPath()
        {
            return UserConfigFolder.GetSubFolderFile(
                SyntaxHighlightConfiguration.SYNTAX_HIGHLIGHT_FOLDER, CONFIG_FILE_NAME);
        }

        const string CONFIG_FILE_NAME = "languages.conf";
    }
}
