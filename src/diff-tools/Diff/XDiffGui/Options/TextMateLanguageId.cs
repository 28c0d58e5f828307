/*
 * Maps each Language to the short language id used to choose a syntax-highlighting grammar,
 * returning null for languages without one. Several enum values share an id: AspNet, AspNETAshx
 * and HTML give 'html', both Python versions give 'python', and XAML and XML give 'xml'.
 * TextMateSupportedLanguages calls Get for every enum value and treats a non-null id as supported,
 * so adding or removing a case here changes which languages that list offers.
 */
namespace XDiffGui.Options
{
    public static class TextMateLanguageId
    {
        /// <summary>
        /// Unlike the LanguageString pair, this mapping cannot be reversed, because several
        /// languages collapse onto one id and the id does not identify the Language it came from.
        /// </summary>
        public static string Get(Language language)
        {
            switch (language)
            {
                case Language.BatchFile:
                    return "bat";
                case Language.C:
                    return "c";
                case Language.Clojure:
                    return "clojure";
                case Language.CofeeScript:
                    return "coffeescript";
                case Language.CPlusPlus:
                    return "cpp";
                case Language.CudaCPlusPlus:
                    return "cuda-cpp";
                case Language.CSS:
                    return "css";
                case Language.CSharp:
                    return "csharp";
                case Language.Dart:
                    return "dart";
                case Language.Diff:
                    return "diff";
                case Language.Docker:
                    return "dockerfile";
                case Language.FSharp:
                    return "fsharp";
                case Language.GitIgnore:
                    return "ignore";
                case Language.Go:
                    return "go";
                case Language.Groovy:
                    return "groovy";
                case Language.HandleBars:
                    return "handlebars";
                case Language.HLSL:
                    return "hlsl";
                case Language.AspNet:
                case Language.AspNETAshx:
                case Language.HTML:
                    return "html";
                case Language.INIFile:
                    return "ini";
                case Language.Java:
                    return "java";
                case Language.JavaScript:
                    return "javascript";
                case Language.JavaScriptReact:
                    return "javascriptreact";
                case Language.JSON:
                    return "json";
                case Language.JSONC:
                    return "jsonc";
                case Language.Julia:
                    return "julia";
                case Language.Less:
                    return "less";
                case Language.Log:
                    return "log";
                case Language.Lua:
                    return "lua";
                case Language.Makefile:
                    return "makefile";
                case Language.Markdown:
                    return "markdown";
                case Language.ObjectiveC:
                    return "objective-c";
                case Language.ObjectiveCPlusPlus:
                    return "objective-cpp";
                case Language.Perl:
                    return "perl";
                case Language.PHP:
                    return "php";
                case Language.PowerShell:
                    return "powershell";
                // Pug gets the id 'jade', matching the older name that LanguageString also shows
                // as 'Pug / Jade'.
                case Language.Pug:
                    return "jade";
                case Language.Python2:
                case Language.Python3:
                    return "python";
                case Language.R:
                    return "r";
                case Language.Razor:
                    return "razor";
                case Language.Ruby:
                    return "ruby";
                case Language.Rust:
                    return "rust";
                case Language.SCSS:
                    return "scss";
                case Language.ShaderLab:
                    return "shaderlab";
                case Language.ShellScript:
                    return "shellscript";
                case Language.SQL:
                    return "sql";
                case Language.Swift:
                    return "swift";
                case Language.Typescript:
                    return "typescript";
                case Language.TypescriptReact:
                    return "typescriptreact";
                // Only VisualBasic has an id here; VBScript has no case, so it falls to the
                // default and gets no highlighting.
                case Language.VisualBasic:
                    return "vb";
                case Language.XAML:
                case Language.XML:
                    return "xml";
                case Language.XSL:
                    return "xsl";
                case Language.YAML:
                    return "yaml";
                // Reached by PlainText and by languages with no case above, such as ActionScript,
                // Assembly, Boo, Cg, Changelog, IL, MSIL, Pascal, RTF and Vala.
                default:
                    // null is for no highlight
                    return null;
            }
        }
    }
}
