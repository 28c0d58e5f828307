/*
 * Pairs a file name's extension with the language LanguageGetter assigns to it. It also answers
 * whether a file gets semantic handling and whether a formatter exists for its language.
 */
using Codice.Tree;

using System.IO;

namespace Codice.CM.SemanticMerge
{
    public class LanguageInfo
    {
        public Language Language;
        public string Extension;
        public LanguageInfo (Language language, string extension)
        {
            Language = language;
            Extension = extension;
        }

        public static LanguageInfo GetLanguageInfo(string fileName)
        {
            // Path.GetExtension keeps the dot and the original case. Because LanguageGetter
            // compares case-sensitively, "A.CS" does not hit the C# case. A name with no extension
            // maps to Unsupported.
            string extension = Path.GetExtension(fileName);
            return new LanguageInfo(LanguageGetter.GetLanguage(extension), extension);
        }

        public static bool IsSemantic(string fileName)
        {
            return GetLanguageInfo(fileName).Language != Language.Unsupported;
        }

        public static bool IsReformatAvailable(string fileName)
        {
            return FormatterFactory.IsFormatterAvailable(GetLanguageInfo(fileName).Language);
        }
    }
}
