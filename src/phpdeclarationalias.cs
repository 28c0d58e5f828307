/*
 * Holds the alias strings that PHP declaration kinds carry and groups them into four public lists.
 * PHPSyntaxTreeBuilder copies these lists into its move and rename restrictions. Only Use,
 * Namespace, Interface and Class are public; the other names can be reached only through the
 * lists.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    public static class PHPDeclarationAlias
    {
        public const string Use = "use";
        public const string Namespace = "namespace";
        public const string Interface = "interface";
        public const string Class = "class";

        private const string Constant = "constant";
        private const string Assign = "assign";
        private const string Global = "global";
        private const string Concat = "concat";
        private const string Properties = "properties";

        private const string Include = "include";
        private const string IncludeOne = "include_once";
        private const string Require = "require";
        private const string RequireOnce = "require_once";

        // Directives
        private const string PrintDirective = "print";
        private const string DieDirective = "die";
        private const string EchoDirective = "echo";
        private const string ExitDirective = "exit";
        private const string UnsetDirective = "unset";
        private const string HaltCompilerDirective = "halt_compiler";
        private const string CallFunctionDirective = "call_function";
        private const string CallStaticDirective = "call_static";
        private const string LabelDirective = "label";
        private const string GoToDirective = "goto";
        private const string TernaryDirective = "ternary";
        private const string InlineTextDirective = "inline_text";
        private const string IfDirective = "if";
        private const string ForDirective = "for";
        private const string ForEachDirective = "foreach";
        private const string SwitchDirective = "switch";
        private const string DoDirective = "do";
        private const string WhileDirective = "while";
        private const string TryDirective = "try";
        private const string CatchDirective = "catch";
        private const string FinallyDirective = "finally";

        private const string Method = "method";
        private const string Function = "function";

        /// <summary>
        /// The four file-inclusion forms; PHPSyntaxTreeBuilder puts them in both restriction lists,
        /// so they can be neither moved nor renamed.
        /// </summary>
        public static readonly List<string> IncludeAliases = 
            new List<string>() 
        {
            Include, IncludeOne, Require, RequireOnce
        };

        /// <summary>
        /// Five field-like kinds; PHPSyntaxTreeBuilder blocks moving them but not renaming them.
        /// </summary>
        public static readonly List<string> FieldAliases = 
            new List<string>() 
        {
            Constant, Assign, Global, Concat, Properties
        };

        /// <summary>
        /// Neither alias appears in PHPSyntaxTreeBuilder's restriction lists.
        /// </summary>
        public static readonly List<string> MethodAliases = 
            new List<string>() 
        {
            Method, Function
        };

        /// <summary>
        /// Twenty-one statement-level kinds. The field is readonly but the list's contents can
        /// still be changed; PHPSyntaxTreeBuilder copies the items once, in its static constructor,
        /// so later changes do not reach it.
        /// </summary>
        public static readonly List<string> DirectiveAliases =
            new List<string>()
        {
            PrintDirective, DieDirective, EchoDirective, ExitDirective, UnsetDirective,
            HaltCompilerDirective, CallFunctionDirective, CallStaticDirective,
            LabelDirective, GoToDirective, TernaryDirective, InlineTextDirective,
            IfDirective, ForDirective, ForEachDirective, SwitchDirective, DoDirective,
            WhileDirective, TryDirective, CatchDirective, FinallyDirective
        };
    }
}
