/*
 * Lists the languages that the text editor can highlight. PlainText is included, and every other
 * entry has a case in MimeType.GetMimeType.
 */
using System.Collections.Generic;

using XDiffGui.Options;

namespace XDiffGui
{
    public static class MonoTextEditorLanguages
    {
        public static List<Language> GetSupportedLanguages()
        {
            Language[] languages = new Language[]
            {
                Language.PlainText,
                Language.ActionScript,
                Language.AspNet,
                Language.AspNETAshx,
                Language.Boo,
                Language.C,
                Language.Cg,
                Language.Changelog,
                Language.CPlusPlus,
                Language.CSS,
                Language.CSharp,
                Language.Diff,
                Language.FSharp,
                Language.HTML,
                Language.IL,
                Language.JSON,
                Language.Java,
                Language.JavaScript,
                Language.Less,
                Language.Lua,
                Language.Makefile,
                Language.Python2,
                Language.Python3,
                Language.Razor,
                Language.Ruby,
                Language.ShellScript,
                Language.Strings,
                Language.Typescript,
                Language.Vala,
                Language.VisualBasic,
                Language.XAML,
                Language.XML
            };

            // Builds a new list on every call, so a caller can change its copy without affecting
            // later calls.
            return new List<Language>(languages);
        }
    }
}
