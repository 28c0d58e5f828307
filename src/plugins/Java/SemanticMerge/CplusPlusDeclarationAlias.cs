/*
 * Names the declaration kinds used for C++ nodes and groups the detailed ones into lists. This
 * lets rules such as the move and rename restrictions in CDTSyntaxTreeBuilder cover a whole family
 * with one AddRange call.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class CPlusPlusDeclarationAlias
    {
        public const string Union = "union";
        public const string Struct = "struct";
        public const string Class = "class";
        public const string Namespace = "namespace";
        public const string Typedef = "typedef";
        public const string Enum = "enum";
        public const string Operator = "operator";
        public const string ASM = "assembly declaration";
        public const string LinkageSpecification = "linkage specification";
        public const string IncludeDirective = "include";

        /// <summary>
        /// These kinds are private and reachable only through the grouped lists below, unlike the
        /// public single kinds above.
        /// </summary>
        private const string Using = "using";
        private const string UsingDeclaration = "using declaration";
        private const string Field = "field";
        private const string Variable = "var";

        private const string Constructor = "constructor";
        private const string Destructor = "destructor";
        private const string Function = "function";
        private const string ConversionOperator = "conversion operator";

        private const string MacroExpansion = "macro expansion";
        private const string DefineDirective = "define";
        private const string UndefDirective = "undef";
        private const string LineDirective = "line";
        private const string WarnDirective = "warning";
        private const string ErrorDirective = "error";
        private const string PragmaDirective = "pragma";
        /// <summary>
        /// Each conditional-inclusion directive has its own kind string, and all of them are
        /// gathered into MacroAliases with the other preprocessor directives.
        /// </summary>
        private const string IfDirective = "conditional inclusion: if";
        private const string IfndefDirective = "conditional inclusion: ifndef";
        private const string IfdefDirective = "conditional inclusion: ifdef";
        private const string ElifDirective = "conditional inclusion: elif";
        private const string ElseDirective = "conditional inclusion: else";
        private const string EndifDirective = "conditional inclusion: endif";

        /// <summary>
        /// Plain using directives and using declarations count as one family.
        /// </summary>
        public static readonly List<string> UsingAliases = new List<string>
        {
            Using,
            UsingDeclaration
        };

        /// <summary>
        /// Fields and variables are grouped so that both follow the same rules.
        /// </summary>
        public static readonly List<string> FieldAliases = new List<string>
        {
            Field,
            Variable
        };

        /// <summary>
        /// Groups constructors, destructors, functions and conversion operators as one family of
        /// callable members.
        /// </summary>
        public static readonly List<string> MethodAliases = new List<string>
        {
            Constructor,
            Destructor,
            Function,
            ConversionOperator
        };

        /// <summary>
        /// Holds thirteen entries: macro expansion plus every preprocessor directive kind here
        /// except include. Include is kept apart as IncludeDirective, and the tree builder adds it
        /// to its rule lists separately.
        /// </summary>
        public static readonly List<string> MacroAliases = new List<string>
        {
            MacroExpansion,
            DefineDirective,
            UndefDirective,
            LineDirective,
            WarnDirective,
            ErrorDirective,
            PragmaDirective,
            IfDirective,
            IfndefDirective,
            IfdefDirective,
            ElifDirective,
            ElseDirective,
            EndifDirective
        };
    }
}
