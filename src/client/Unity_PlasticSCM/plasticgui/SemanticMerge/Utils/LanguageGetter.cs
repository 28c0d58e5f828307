/*
 * Maps a file extension, including its leading dot, to a Language. Built-in languages are matched
 * first by exact, case-sensitive comparison. Any other extension becomes External if
 * externalparsers.conf has an entry for it, and Unsupported otherwise.
 */
using Codice.Tree;

using Codice.Utils;
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    public static class LanguageGetter
    {
        public static Language GetLanguage(string extension)
        {
            // Null or empty returns early, before any configuration lookup.
            if (string.IsNullOrEmpty(extension))
                return Language.Unsupported;
            
            if (extension == ".cs")
                return Language.CSharp;
            if (extension == ".vb")
                return Language.VB;
            if (extension == ".java" || extension == ".jav")
                return Language.Java;
            // ".h" counts as C, not C++.
            if (extension == ".h" || extension == ".c")
                return Language.C;
            
            // This list is rebuilt on every call.
            List<string> cPlusPlusHeaders = new List<string> { ".hpp", ".cpp", ".cc", ".cp", ".c++", ".cxx" };
            if (cPlusPlusHeaders.Contains(extension))
                return Language.CPlusPlus;

            if (extension == ".php" || extension == ".php7")
                return Language.PHP;

            // The configuration is consulted last, so it cannot remap any extension handled above.
            if (ConfigurationManager.HasEntryDefined(EXTERNAL_PARSERS_CONF, extension))
                return Language.External;

            return Language.Unsupported;
        }

        const string EXTERNAL_PARSERS_CONF = "externalparsers.conf";
    }
}
