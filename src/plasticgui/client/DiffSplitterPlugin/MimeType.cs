/*
 * Picks a MIME type for syntax highlighting. For a file path, SyntaxLanguageFactory first chooses
 * a Language from the file's size and extension, and the Language overload maps that to a fixed
 * MIME string. Languages without a case, PlainText among them, fall back to "text/plain". Some
 * languages share a type: both Python versions map to one, and so do XAML and XML.
 */
using System.IO;

using MergetoolGui;

using XDiffGui.Options;

namespace XDiffGui
{
    public static class MimeType
    {
        public static string GetMimeType(string file)
        {
            // Both the size and the extension go to the factory, so the same extension can give a
            // different language depending on file size.
            Language language = SyntaxLanguageFactory.GetSyntaxLanguage(FileSizeCalculator.GetFileSize(file), Path.GetExtension(file));
            return GetMimeType(language);
        }

        public static string GetMimeType(Language language)
        {
            switch (language)
            {
            case Language.ActionScript: return ACTION_SCRIPT;
            case Language.AspNETAshx: return ASPNET_ASHX;
            case Language.AspNet: return ASPNET;
            case Language.Boo: return BOO;
            case Language.C: return C;
            case Language.Cg: return CG;
            case Language.Changelog: return CHANGELOG;
            case Language.CPlusPlus: return CPLUSPLUS;
            case Language.CSS: return CSS;
            case Language.CSharp: return CSHARP;
            case Language.Diff: return DIFF;
            case Language.FSharp: return FSHARP;
            case Language.HTML: return HTML;
            case Language.IL: return IL;
            case Language.Java: return JAVA;
            case Language.JavaScript: return JAVASCRIPT;
            case Language.JSON: return JSON;
            case Language.Less: return LESS;
            case Language.Lua: return LUA;
            case Language.Makefile: return MAKEFILE;
            // Python2 and Python3 both map to one highlighting type.
            case Language.Python2: case Language.Python3: return PYTHON;
            case Language.Razor: return RAZOR;
            case Language.Ruby: return RUBY;
            case Language.ShellScript: return SHELL_SCRIPT;
            case Language.Strings: return STRINGS;
            case Language.Typescript: return TYPESCRIPT;
            case Language.Vala: return VALA;
            case Language.VisualBasic: return VISUAL_BASIC;
            // XAML is highlighted as XML.
            case Language.XAML: case Language.XML: return XML;
            }

            // Default for any Language with no case above.
            return TEXT_PLAIN;
        }

        /// <summary>
        /// These strings are the values that GetMimeType returns.
        /// </summary>
        const string TEXT_PLAIN = "text/plain";
        const string ACTION_SCRIPT = "application/actionscript";
        const string ASPNET_ASHX = "application/x-ashx";
        const string ASPNET = "application/x-aspx";
        const string BOO = "text/x-boo";
        const string C = "text/x-csrc";
        const string CG = "text/x-cgsrc";
        const string CHANGELOG = "text/x-changelog";
        const string CPLUSPLUS = "text/x-c++src";
        const string CSS = "text/css";
        const string CSHARP = "text/x-csharp";
        const string DIFF = "text/x-diff";
        const string FSHARP = "text/x-fsharp";
        const string HTML = "text/html";
        const string IL = "text/x-ilasm";
        const string JAVA = "text/x-java";
        const string JAVASCRIPT = "text/javascript";
        const string JSON = "application/json";
        const string LESS = "text/x-less";
        const string LUA = "text/x-lua";
        const string MAKEFILE = "text/x-makefile";
        const string PYTHON = "text/x-python";
        const string RAZOR = "text/x-cshtml";
        const string RUBY = "text/x-ruby";
        const string SHELL_SCRIPT = "application/x-sh";
        const string STRINGS = "text/x-apple-strings";
        const string TYPESCRIPT = "text/x-apple-strings";
        const string VALA = "text/x-vala";
        const string VISUAL_BASIC = "text/x-vb";
        const string XML = "application/xml";
    }
}
