/*
 * Maps a file extension to a Language by exact, case-sensitive string comparison, with the leading
 * dot included. Anything unmatched, including ".CS", an empty string or null, yields Unsupported.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui
{
    public static class LanguageDetector
    {
        public static Language DetectLanguageFromExtension(string extension)
        {
            if (extension == ".cs")
                return Language.CSharp;

            if (extension == ".vb")
                return Language.VB;

            if (extension == ".java" || extension == ".jav")
                return Language.Java;

            // ".h" is treated as C, so C++ headers only match through ".hpp".
            if (extension == ".h" || extension == ".c")
                return Language.C;

            List<string> c_plus_plus_extensions =
                new List<string> { ".hpp", ".cpp", ".cc", ".cp", ".c++", ".cxx" };
            if (c_plus_plus_extensions.Contains(extension))
                return Language.CPlusPlus;

            if (extension == ".php" || extension == ".php7")
                return Language.PHP;

            return Language.Unsupported;
        }

        /// <summary>
        /// Path.GetExtension keeps the dot, so "Foo.java" gives ".java" and Java, while a name with
        /// no extension gives an empty string and Unsupported.
        /// </summary>
        internal static Language DetectLanguageFromFile(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            return DetectLanguageFromExtension(extension);
        }
    }
}
