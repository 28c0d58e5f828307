/*
 * Holds the kind names given to C# declarations when tree nodes are built, such as "attribute",
 * "delegate" and "enum". It also has two lists that group kinds which are variants of one
 * construct.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class CSharpDeclarationsAlias
    {
        /// <summary>
        /// Each string is the alias passed as a declaration's kind; the Build methods shown here
        /// pass Attribute, Delegate and Enum.
        /// </summary>
        public const string Attribute = "attribute";
        public const string Delegate = "delegate";
        public const string Enum = "enum";
        public const string Extern = "extern";
        public const string GlobalStatement = "global statement";
        public const string Incomplete = "incomplete";

        public const string Event = "event";
        public const string Field = "field";
        public const string Method = "method";
        public const string Constructor = "constructor";
        public const string Destructor = "destructor";
        public const string Operator = "operator";
        public const string ConversionOperator = "conversion operator";

        public const string Namespace = "namespace";
        public const string FileScopedNamespace = "file-scoped namespace";

        public const string EventProperty = "event property";
        public const string IndexerProperty = "indexer property";
        public const string Property = "property";

        public const string Interface = "interface";
        public const string Struct = "struct";
        public const string Class = "class";
        public const string Record = "record";

        public const string Using = "using";
        public const string GlobalUsing = "global using";

        /// <summary>
        /// Both namespace forms are grouped so a caller can treat "namespace" and "file-scoped
        /// namespace" alike with one Contains check.
        /// </summary>
        public static readonly List<string> NamespaceAliases = new List<string>
        {
            Namespace,
            FileScopedNamespace
        };

        /// <summary>
        /// Likewise groups plain and global using directives so one test covers both.
        /// </summary>
        public static readonly List<string> UsingAliases = new List<string>
        {
            Using,
            GlobalUsing
        };
    }
}
