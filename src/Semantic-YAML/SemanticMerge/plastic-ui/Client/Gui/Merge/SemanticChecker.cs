/*
 * Decides whether semantic merge should be launched for a file. It declines when an extension
 * setting other than the wildcard "*" is configured, when the file's language is unsupported, or
 * when the language is C, C++ or PHP.
 */
using System;

using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace Codice.CM.Client.Gui.Merge
{
    public class SemanticChecker
    {
        public static bool ShouldLaunchSemanticMerge(
            string fileExtensions,
            string fileName)
        {
            if (HasSpecificConfig(fileExtensions))
                return false;

            LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(fileName);

            if (languageInfo.Language == Language.Unsupported)
                return false;

            return languageInfo.Language != Language.C
                && languageInfo.Language != Language.CPlusPlus
                && languageInfo.Language != Language.PHP;
        }

        static bool HasSpecificConfig(string fileExtensions)
        {
            if (String.IsNullOrEmpty(fileExtensions))
                return false;

            // Surrounding whitespace is ignored, so " * " still counts as no specific
            // configuration, while "*.cs" or ".cs" counts as one and blocks semantic merge.
            return fileExtensions.Trim() != "*";
        }
    }
}
