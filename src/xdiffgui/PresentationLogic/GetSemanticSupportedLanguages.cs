/*
 * Lists the languages offered for semantic diff on the current platform, always in the same
 * relative order. Windows gets all seven: C#, VB, Java, C, C++, PHP and External. Mac drops PHP
 * and External. Any other platform also drops C, leaving C#, VB, Java and C++.
 */
using System.Collections.Generic;

using Codice.Tree;
using Codice.Utils;

namespace XDiffGui.Semantic
{
    public static class GetSemanticSupportedLanguages
    {
        public static List<Language> ForPlatform()
        {
            List<Language> result = new List<Language>();
            if (PlatformIdentifier.IsWindows())
            {
                result.Add(Language.CSharp);
                result.Add(Language.VB);
                result.Add(Language.Java);
                result.Add(Language.C);
                result.Add(Language.CPlusPlus);
                result.Add(Language.PHP);
                result.Add(Language.External);
                return result;
            }

            if (PlatformIdentifier.IsMac())
            {
                result.Add(Language.CSharp);
                result.Add(Language.VB);
                result.Add(Language.Java);
                result.Add(Language.C);
                result.Add(Language.CPlusPlus);
                return result;
            }

            result.Add(Language.CSharp);
            result.Add(Language.VB);
            result.Add(Language.Java);
            result.Add(Language.CPlusPlus);
            return result;
        }
    }
}
