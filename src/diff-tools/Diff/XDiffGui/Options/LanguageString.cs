/*
 * Converts between the Language enum, the readable names that identify each language, and file
 * extensions. FromLanguage and FromString share one set of private constants. For every language
 * listed in both switches, turning it into its name and parsing that name back gives the same
 * value. Anything unrecognised becomes plain text in either direction. FromExtension first checks
 * the per-user definitions that LanguageDefinitionConfiguration reads, whose language names are
 * themselves parsed with FromString, and only then falls back to the built-in extension table.
 */
using System;
using System.Collections.Generic;

namespace XDiffGui.Options
{
    public static class LanguageString
    {
        /// <summary>
        /// Returns the name shown for a language. Because both switches use the same constants,
        /// editing one constant changes the display text and the accepted parse input together.
        /// </summary>
        public static string FromLanguage(Language language)
        {
            switch (language)
            {
                case Language.ActionScript:
                    return ACTION_SCRIPT;
                case Language.AspNet:
                    return ASPNET;
                // The handler and service group gets its own enum value and name, separate from
                // the page and control group above, even though TextMateLanguageId highlights both
                // as html.
                case Language.AspNETAshx:
                    return ASPNET_ASHX;
                case Language.Assembly:
                    return ASSEMBLY;
                case Language.BatchFile:
                    return BATCH_FILE;
                case Language.Boo:
                    return BOO;
                case Language.C:
                    return C;
                case Language.Cg:
                    return CG;
                case Language.Clojure:
                    return CLOJURE;
                case Language.Changelog:
                    return CHANGELOG;
                case Language.CofeeScript:
                    return COFFEESCRIPT;
                case Language.CPlusPlus:
                    return CPLUSPLUS;
                case Language.CudaCPlusPlus:
                    return CUDACPLUSPLUS;
                case Language.CSS:
                    return CSS;
                case Language.CSharp:
                    return CSHARP;
                case Language.Dart:
                    return DART;
                case Language.Diff:
                    return DIFF;
                case Language.Docker:
                    return DOCKER;
                case Language.FSharp:
                    return FSHARP;
                case Language.FoxPro:
                    return FOX_PRO;
                case Language.GitIgnore:
                    return GITIGNORE;
                case Language.Go:
                    return GO;
                case Language.Groovy:
                    return GROOVY;
                case Language.HandleBars:
                    return HANDLEBARS;
                case Language.HLSL:
                    return HLSL;
                case Language.HTML:
                    return HTML;
                case Language.IL:
                    return IL;
                case Language.INIFile:
                    return INI_FILE;
                case Language.Java:
                    return JAVA;
                case Language.JavaScript:
                    return JAVASCRIPT;
                case Language.JavaScriptReact:
                    return JAVASCRIPTREACT;
                case Language.JSON:
                    return JSON;
                case Language.JSONC:
                    return JSONC;
                case Language.Julia:
                    return JULIA;
                case Language.Less:
                    return LESS;
                case Language.Log:
                    return LOG;
                case Language.Lua:
                    return LUA;
                case Language.MSIL:
                    return MSIL;
                case Language.Makefile:
                    return MAKEFILE;
                case Language.Markdown:
                    return MARKDOWN;
                case Language.ObjectiveC:
                    return OBJECTIVEC;
                case Language.ObjectiveCPlusPlus:
                    return OBJECTIVECPLUSPLUS;
                case Language.PHP:
                    return PHP;
                case Language.Pascal:
                    return PASCAL;
                case Language.Perl:
                    return PERL;
                case Language.PowerShell:
                    return POWERSHELL;
                case Language.Pug:
                    return PUG;
                // Two separate names exist although TextMateLanguageId gives both Python versions
                // the id 'python', so this choice changes only the stored language, not the
                // highlighting.
                case Language.Python2:
                    return PYTHON2;
                case Language.Python3:
                    return PYTHON3;
                case Language.R:
                    return R;
                case Language.Razor:
                    return RAZOR;
                case Language.RTF:
                    return RTF;
                case Language.Ruby:
                    return RUBY;
                case Language.Rust:
                    return RUST;
                case Language.SCSS:
                    return SCSS;
                case Language.ShaderLab:
                    return SHADERLAB;
                case Language.ShellScript:
                    return SHELL_SCRIPT;
                case Language.Strings:
                    return STRINGS;
                case Language.SQL:
                    return SQL;
                case Language.Swift:
                    return SWITFT;
                case Language.Typescript:
                    return TYPESCRIPT;
                case Language.TypescriptReact:
                    return TYPESCRIPTREACT;
                case Language.Vala:
                    return VALA;
                case Language.VBScript:
                    return VBSCRIPT;
                case Language.VisualBasic:
                    return VISUAL_BASIC;
                case Language.XAML:
                    return XAML;
                case Language.XML:
                    return XML;
                case Language.XSL:
                    return XSL;
                case Language.YAML:
                    return YAML;
                // PlainText has no case of its own and lands here, as does any enum value not
                // listed above.
                default:
                    return PLAIN_TEXT;
            }
        }

        /// <summary>
        /// Parses a name back into a Language. C# string switches compare ordinally, so matching is
        /// exact and case-sensitive: 'c#' or 'C# ' with a trailing space gives PlainText rather
        /// than CSharp. A null argument matches no label and also returns PlainText.
        /// </summary>
        public static Language FromString(string language)
        {
            switch (language)
            {
                case ACTION_SCRIPT:
                    return Language.ActionScript;
                // Label order does not matter because every constant is a distinct string, and it
                // must stay that way: two constants with equal text would be duplicate case labels
                // and the switch would not compile.
                case ASPNET_ASHX:
                    return Language.AspNETAshx;
                case ASPNET:
                    return Language.AspNet;
                case ASSEMBLY:
                    return Language.Assembly;
                case BATCH_FILE:
                    return Language.BatchFile;
                case BOO:
                    return Language.Boo;
                case C:
                    return Language.C;
                case CG:
                    return Language.Cg;
                case CLOJURE:
                    return Language.Clojure;
                case CHANGELOG:
                    return Language.Changelog;
                case COFFEESCRIPT:
                    return Language.CofeeScript;
                case CPLUSPLUS:
                    return Language.CPlusPlus;
                case CUDACPLUSPLUS:
                    return Language.CudaCPlusPlus;
                case CSS:
                    return Language.CSS;
                case CSHARP:
                    return Language.CSharp;
                case DART:
                    return Language.Dart;
                case DIFF:
                    return Language.Diff;
                case DOCKER:
                    return Language.Docker;
                case FSHARP:
                    return Language.FSharp;
                case FOX_PRO:
                    return Language.FoxPro;
                case GITIGNORE:
                    return Language.GitIgnore;
                case GO:
                    return Language.Go;
                case GROOVY:
                    return Language.Groovy;
                case HANDLEBARS:
                    return Language.HandleBars;
                case HLSL:
                    return Language.HLSL;
                case HTML:
                    return Language.HTML;
                case IL:
                    return Language.IL;
                case INI_FILE:
                    return Language.INIFile;
                case JAVA:
                    return Language.Java;
                case JAVASCRIPT:
                    return Language.JavaScript;
                case JAVASCRIPTREACT:
                    return Language.JavaScriptReact;
                case JSON:
                    return Language.JSON;
                case JSONC:
                    return Language.JSONC;
                case JULIA:
                    return Language.Julia;
                case LESS:
                    return Language.Less;
                case LOG:
                    return Language.Log;
                case LUA:
                    return Language.Lua;
                case MSIL:
                    return Language.MSIL;
                case MAKEFILE:
                    return Language.Makefile;
                case MARKDOWN:
                    return Language.Markdown;
                case OBJECTIVEC:
                    return Language.ObjectiveC;
                case OBJECTIVECPLUSPLUS:
                    return Language.ObjectiveCPlusPlus;
                case PHP:
                    return Language.PHP;
                case PASCAL:
                    return Language.Pascal;
                case PERL:
                    return Language.Perl;
                case POWERSHELL:
                    return Language.PowerShell;
                case PUG:
                    return Language.Pug;
                // Python2 can be reached here and through custom definitions, but no built-in
                // extension in FromExtension maps to it.
                case PYTHON2:
                    return Language.Python2;
                case PYTHON3:
                    return Language.Python3;
                case R:
                    return Language.R;
                case RAZOR:
                    return Language.Razor;
                case RTF:
                    return Language.RTF;
                case RUBY:
                    return Language.Ruby;
                case RUST:
                    return Language.Rust;
                case SCSS:
                    return Language.SCSS;
                case SHADERLAB:
                    return Language.ShaderLab;
                case SHELL_SCRIPT:
                    return Language.ShellScript;
                case STRINGS:
                    return Language.Strings;
                case SQL:
                    return Language.SQL;
                case SWITFT:
                    return Language.Swift;
                case TYPESCRIPT:
                    return Language.Typescript;
                case TYPESCRIPTREACT:
                    return Language.TypescriptReact;
                case VALA:
                    return Language.Vala;
                case VBSCRIPT:
                    return Language.VBScript;
                case VISUAL_BASIC:
                    return Language.VisualBasic;
                case XAML:
                    return Language.XAML;
                case XML:
                    return Language.XML;
                case XSL:
                    return Language.XSL;
                case YAML:
                    return Language.YAML;
                // Handles 'Plain text' itself as well as unknown names and null. As a result, a
                // language misspelt in languages.conf turns that extension into plain text instead
                // of being rejected.
                default:
                    return Language.PlainText;
            }
        }

        /// <summary>
        /// Picks a Language for an extension given with its leading dot, such as '.cs'. User
        /// definitions override the built-in table, and when neither knows the extension the result
        /// is PlainText. Example: '.CS' with no custom entry misses the dictionary, is lowered to
        /// '.cs' and returns CSharp.
        /// </summary>
        public static Language FromExtension(string extension)
        {
            // it's a text file instead of .unknown extension
            if (string.IsNullOrEmpty(extension))
                return Language.PlainText;

            // The configuration file is read again on every call, so edits to languages.conf apply
            // on the next lookup. When the file is absent the dictionary is empty and the switch
            // below decides.
            Dictionary<string, Language> customLanguages = LanguageDefinitionConfiguration.Load();

            // The dictionary compares keys with OrdinalIgnoreCase, so this lookup uses the
            // extension as passed and still matches '.FOO' against a '.foo' entry without
            // lower-casing first.
            if (customLanguages.ContainsKey(extension))
                return customLanguages[extension];

            // Lower-casing lets the lowercase labels below match mixed-case input. An extension
            // may appear only once in this switch, because a repeated label fails to compile, so
            // search the table before adding one.
            switch (extension.ToLower())
            {
                case ".as":
                    return Language.ActionScript;
                case ".ashx":
                case ".asmx":
                case ".asix":
                    return Language.AspNETAshx;
                case ".aspx":
                case ".ascx":
                    return Language.AspNet;
                case ".asm":
                    return Language.Assembly;
                case ".bat":
                case ".cmd":
                    return Language.BatchFile;
                case ".boo":
                    return Language.Boo;
                // Only '.c' and '.i' give C. '.h' is grouped with C++ below, so a header such as
                // 'util.h' is treated as C++ unless a custom definition says otherwise.
                case ".c":
                case ".i":
                    return Language.C;
                case ".cgp":
                    return Language.Cg;
                case ".clj":
                case ".cljs":
                case ".cljc":
                case ".cljx":
                case ".clojure":
                case ".edn":
                    return Language.Clojure;
                case ".coffee":
                case ".cson":
                case ".iced":
                    return Language.CofeeScript;
                case ".hpp":
                case ".cpp":
                case ".cc":
                case ".cp":
                case ".c++":
                case ".cxx":
                case ".hh":
                case ".hxx":
                case ".h++":
                case ".h":
                case ".ii":
                case ".ino":
                case ".inl":
                case ".ipp":
                    return Language.CPlusPlus;
                case ".cu":
                case ".cuh":
                    return Language.CudaCPlusPlus;
                case ".css":
                    return Language.CSS;
                case ".cs":
                case ".csx":
                case ".cake":
                    return Language.CSharp;
                case ".dart":
                    return Language.Dart;
                case ".diff":
                case ".patch":
                    return Language.Diff;
                case ".dockerfile":
                case ".containerfile":
                    return Language.Docker;
                case ".fs":
                    return Language.FSharp;
                case ".prg":
                    return Language.FoxPro;
                // Entries such as '.gitignore', '.bashrc' and '.zshrc' are whole dot-file names,
                // and they match only when the caller passes such a name as the extension.
                case ".gitignore":
                case ".gitignore_global":
                    return Language.GitIgnore;
                case ".go":
                    return Language.Go;
                case ".groovy":
                case ".gvy":
                case ".gradle":
                case ".jenkinsfile":
                case ".nf":
                    return Language.Groovy;
                case ".handlebars":
                case ".hbs":
                case ".hjs":
                    return Language.HandleBars;
                case ".hlsl":
                case ".hlsli":
                case ".fx":
                case ".fxh":
                case ".vsh":
                case ".psh":
                case ".cginc":
                case ".compute":
                    return Language.HLSL;
                // Server-page formats such as '.asp', '.jsp' and '.ejs' are classed as plain HTML
                // here, whereas '.aspx' and '.ascx' map to AspNet above.
                case ".html":
                case ".htm":
                case ".shtml":
                case ".xhtml":
                case ".xht":
                case ".mdoc":
                case ".jsp":
                case ".asp":
                case ".jshtm":
                case ".volt":
                case ".ejs":
                case ".rhtml":
                    return Language.HTML;
                // '.il' and '.msil' give two distinct enum values, IL and MSIL, though
                // TextMateLanguageId assigns neither a highlighting id.
                case ".il":
                    return Language.IL;
                case ".ini":
                    return Language.INIFile;
                case ".java":
                case ".jav":
                    return Language.Java;
                case ".js":
                case ".es6":
                case ".mjs":
                case ".cjs":
                case ".pac":
                    return Language.JavaScript;
                case ".jsx":
                    return Language.JavaScriptReact;
                // Compound suffixes such as '.js.map', '.css.map' and '.ts.map' contain a second
                // dot. They match only when the caller passes the full suffix, not just the text
                // after the last dot.
                case ".json":
                case ".bowerrc":
                case ".jscsrc":
                case ".webmanifest":
                case ".js.map":
                case ".css.map":
                case ".ts.map":
                case ".har":
                case ".jslintrc":
                case ".jsonld":
                case ".ipynb":
                    return Language.JSON;
                // JSONC takes the comment-tolerant settings files. The compound '.eslintrc.json'
                // is listed here, while a plain '.json' stays JSON above.
                case ".jsonc":
                case ".eslintrc":
                case ".eslintrc.json":
                case ".jsfmtrc":
                case ".jshintrc":
                case ".swcrc":
                case ".hintrc":
                case ".babelrc":
                    return Language.JSONC;
                case ".jl":
                    return Language.Julia;
                case ".less":
                    return Language.Less;
                case ".log":
                    return Language.Log;
                case ".lua":
                    return Language.Lua;
                case ".mak":
                case ".mk":
                case ".am":
                    return Language.Makefile;
                case ".msil":
                    return Language.MSIL;
                case ".md":
                case ".mkd":
                case ".mdwn":
                case ".mdown":
                case ".markdown":
                case ".markdn":
                case ".mdtxt":
                case ".mdtext":
                case ".workbook":
                    return Language.Markdown;
                // '.m' maps only to Objective-C and '.mm' only to Objective-C++.
                case ".m":
                    return Language.ObjectiveC;
                case ".mm":
                    return Language.ObjectiveCPlusPlus;
                case ".php":
                case ".php4":
                case ".php5":
                case ".phtml":
                case ".ctp":
                    return Language.PHP;
                case ".pas":
                    return Language.Pascal;
                // '.t' and '.pod' also map to Perl.
                case ".pl":
                case ".pm":
                case ".pod":
                case ".t":
                case ".psgi":
                    return Language.Perl;
                case ".ps1":
                case ".ps2":
                case ".psm1":
                case ".psd1":
                case ".pssc":
                case ".psrc":
                    return Language.PowerShell;
                case ".pug":
                case ".jade":
                    return Language.Pug;
                // Every built-in Python extension gives Python3.
                case ".py":
                case ".rpy":
                case ".pyw":
                case ".cpy":
                case ".gyp":
                case ".gypi":
                case ".pyi":
                case ".ipy":
                    return Language.Python3;
                // Because of the lower-casing above, a file with '.R' also lands here.
                case ".r":
                case ".rhistory":
                case ".rprofile":
                case ".rt":
                    return Language.R;
                // '.cshtml' is Razor, whereas '.rhtml' falls under HTML and '.erb' under Ruby.
                case ".cshtml":
                    return Language.Razor;
                case ".rtf":
                    return Language.RTF;
                case ".rb":
                case ".rbx":
                case ".rjs":
                case ".gemspec":
                case ".rake":
                case ".ru":
                case ".erb":
                case ".podspec":
                case ".rbi":
                    return Language.Ruby;
                case ".rs":
                    return Language.Rust;
                case ".scss":
                    return Language.SCSS;
                case ".shader":
                    return Language.ShaderLab;
                // Startup files for several shells, for example '.zshrc', '.cshrc' and '.yashrc',
                // are all classed as ShellScript. Note that '.csh' sits here while '.cshtml' is
                // Razor.
                case ".sh":
                case ".bash":
                case ".bashrc":
                case ".bash_aliases":
                case ".bash_profile":
                case ".bash_login":
                case ".ebuild":
                case ".profile":
                case ".bash_logout":
                case ".xprofile":
                case ".xsession":
                case ".xsessionrc":
                case ".Xsession":
                case ".zsh":
                case ".zshrc":
                case ".zprofile":
                case ".zlogin":
                case ".zlogout":
                case ".zshenv":
                case ".zsh-theme":
                case ".ksh":
                case ".csh":
                case ".cshrc":
                case ".tcshrc":
                case ".yashrc":
                case ".yash_profile":
                    return Language.ShellScript;
                case ".sql":
                case ".dsql":
                    return Language.SQL;
                case ".swift":
                    return Language.Swift;
                // Only '.vbscript' maps to VBScript. '.vbs' is grouped with Visual Basic below, so
                // the two enum values are reached by different extensions.
                case ".vbscript":
                    return Language.VBScript;
                case ".vb":
                case ".brs":
                case ".vbs":
                case ".bas":
                    return Language.VisualBasic;
                case ".ts":
                    return Language.Typescript;
                case ".tsx":
                    return Language.TypescriptReact;
                case ".vala":
                    return Language.Vala;
                case ".axaml":
                case ".xaml":
                    return Language.XAML;
                // Project, resource and other XML-based formats share this group, including the
                // compound suffixes '.csproj.user' and '.vcxproj.filters'.
                case ".xml":
                case ".xsd":
                case ".atom":
                case ".axml":
                case ".bpmn":
                case ".cpt":
                case ".csl":
                case ".csproj":
                case ".csproj.user":
                case ".dita":
                case ".ditamap":
                case ".dtd":
                case ".ent":
                case ".mod":
                case ".dtml":
                case ".fsproj":
                case ".fxml":
                case ".iml":
                case ".isml":
                case ".jmx":
                case ".launch":
                case ".menu":
                case ".mxml":
                case ".nuspec":
                case ".opml":
                case ".owl":
                case ".proj":
                case ".props":
                case ".pt":
                case ".publishsettings":
                case ".pubxml":
                case ".rbxlx":
                case ".rbxmx":
                case ".rdf":
                case ".resx":
                case ".rng":
                case ".rss":
                case ".shproj":
                case ".storyboard":
                case ".svg":
                case ".sln":
                case ".targets":
                case ".tld":
                case ".tmx":
                case ".vbproj":
                case ".vcxproj":
                case ".vcxproj.filters":
                case ".wsdl":
                case ".wxi":
                case ".wxl":
                case ".wxs":
                case ".xbl":
                case ".xib":
                case ".xlf":
                case ".xliff":
                case ".xpdl":
                case ".xul":
                case ".xoml":
                    return Language.XML;
                case ".xsl":
                case ".xslt":
                    return Language.XSL;
                case ".yml":
                case ".eyaml":
                case ".eyml":
                case ".yaml":
                    return Language.YAML;
            }

            // Reached by any lowered extension without a label, such as '.txt'.
            return Language.PlainText;
        }

        /// <summary>
        /// These strings are both what FromLanguage shows and what languages.conf must write after
        /// the colon. Changing one makes existing configuration lines that use the old text parse
        /// as PlainText.
        /// </summary>
        const string PLAIN_TEXT = "Plain text";
        const string ACTION_SCRIPT = "ActionScript";
        /// <summary>
        /// The parenthesised extension lists are part of the names, so configuration lines must
        /// include them exactly.
        /// </summary>
        const string ASPNET = "ASP.NET (aspx, ascx)";
        const string ASPNET_ASHX = "ASP.NET (ashx, asmx, asix)";
        const string ASSEMBLY = "Assembly";
        const string BATCH_FILE = "Batch file";
        const string BOO = "Boo";
        const string C = "C";
        const string CG = "Cg";
        const string CLOJURE = "Clojure";
        const string CHANGELOG = "Changelog";
        const string COFFEESCRIPT = "CofeeScript";
        const string CPLUSPLUS = "C++";
        const string CUDACPLUSPLUS = "Cuda C++";
        const string CSS = "CSS";
        const string CSHARP = "C#";
        const string DART = "Dart";
        const string DIFF = "Diff";
        const string DOCKER = "Docker";
        const string FSHARP = "F#";
        const string FOX_PRO = "FoxPro";
        const string GITIGNORE = "Git ignore";
        const string GO = "Go";
        const string GROOVY = "Groovy";
        const string HANDLEBARS = "Handlebars";
        const string HLSL = "HLSL";
        const string HTML = "HTML";
        const string IL = "IL";
        const string INI_FILE = "INI file";
        const string JAVA = "Java";
        const string JAVASCRIPT = "JavaScript";
        const string JAVASCRIPTREACT = "JavaScript React";
        const string JSON = "JSON";
        const string JSONC = "JSON with Comments";
        const string JULIA = "Julia";
        const string LESS = "Less";
        const string LOG = "Log";
        const string LUA = "Lua";
        const string MSIL = "MSIL";
        const string MAKEFILE = "Makefile";
        const string MARKDOWN = "Markdown";
        const string OBJECTIVEC = "Objective-C";
        const string OBJECTIVECPLUSPLUS = "Objective-C++";
        const string PHP = "PHP";
        const string PASCAL = "Pascal";
        const string PERL = "Perl";
        const string POWERSHELL = "PowerShell";
        const string PUG = "Pug / Jade";
        /// <summary>
        /// The version suffix is part of the name, so a custom definition must write 'Python v3.x'
        /// exactly to get Python3.
        /// </summary>
        const string PYTHON2 = "Python v2.x";
        const string PYTHON3 = "Python v3.x";
        const string R = "R";
        const string RAZOR = "Razor";
        const string RTF = "RTF";
        const string RUBY = "Ruby";
        const string RUST = "Rust";
        const string SCSS = "SCSS";
        const string SHADERLAB = "ShaderLab";
        const string SHELL_SCRIPT = "ShellScript";
        const string SQL = "SQL";
        const string SWITFT = "Swift";
        const string TYPESCRIPT = "TypeScript";
        const string TYPESCRIPTREACT = "TypeScript React";
        const string STRINGS = "Strings";
        const string VALA = "Vala";
        const string VBSCRIPT = "VBScript";
        const string VISUAL_BASIC = "Visual Basic";
        const string XAML = "XAML";
        const string XML = "XML";
        const string XSL = "XSL";
        const string YAML = "YAML";
    }
}
