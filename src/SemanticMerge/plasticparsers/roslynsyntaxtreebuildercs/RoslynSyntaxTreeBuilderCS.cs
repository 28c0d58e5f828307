/*
 * Turns C# source into the merge tool's TreeNode hierarchy using Roslyn. Parse first resets the
 * static Declaration and PropertyDeclaration settings for C# and parses with the latest language
 * version. GetProcessFile then builds a root node and appends extern aliases, usings,
 * assembly-level attributes and members, in that order. WalkTree dispatches each member by its
 * syntax type and recurses through namespaces and types, so the tree mirrors the nesting in the
 * code. Any exception, including one for an unsupported member kind, is logged and turns into a
 * null result.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Codice.Tree;
using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class RoslynSyntaxTreeBuilderCS : IParser
    {
        /// <summary>
        /// Runs once, before the first instance is created, so the resolver is installed ahead of
        /// any Parse call.
        /// </summary>
        static RoslynSyntaxTreeBuilderCS()
        {
            RoslynAssemblyResolver.InstallAssemblyResolver();
        }

        public TreeNode Parse(string code)
        {
            return RoslynSyntaxTreeParserCS.Parse(code);
        }
        
        static class RoslynSyntaxTreeParserCS
        {
            /// <summary>
            /// The Declaration and PropertyDeclaration settings are static and shared, so they are
            /// reassigned on every call, overwriting whatever was set before. Returns null after
            /// logging on any failure, and the finally block stops the timer in every case.
            /// </summary>
            internal static TreeNode Parse(string code)
            {
                SemanticTimer.Get().StartTimer(SemanticTimer.Type.RoslynCS_BuildSyntaxTrees);
                try
                {
                    Declaration.BEGIN_SEPARATOR = "{";
                    Declaration.NOT_ALLOWED_MOVE_ALIASES = null;
                    Declaration.NOT_ALLOWED_RENAME_ALIASES = null;
                    Declaration.EQUAL_ALIASES = mEqualAliases;
                    PropertyDeclaration.BODY_KEYWORDS = new string[]
                       {
                         "=", "get", "internal",
                         "private", "protected",
                         "return", "set", "value"
                       };

                    LanguageVersion version = LanguageVersion.Latest;

                    // Roslyn does not throw on syntax errors; it returns a tree containing missing
                    // or skipped tokens, and the builders then work from that tree.
                    SyntaxTree syntaxTree = CSharpSyntaxTree.ParseText(
                        code, CSharpParseOptions.Default.WithLanguageVersion(version));

                    CompilationUnitSyntax root = (CompilationUnitSyntax)syntaxTree.GetRoot();

                    return GetProcessFile(syntaxTree, root);
                }
                catch (Exception e)
                {
                    mLog.ErrorFormat("Error parsing the code: {0}", e.Message);
                    mLog.DebugFormat("Stack trace: {0}", e.StackTrace);
                    return null;
                }
                finally
                {
                    SemanticTimer.Get().StopTimer(SemanticTimer.Type.RoslynCS_BuildSyntaxTrees);
                }
            }

            /// <summary>
            /// Children are added in the order externs, usings, assembly attributes, then members,
            /// which is also the order C# requires them to appear in a compilation unit.
            /// </summary>
            static TreeNode GetProcessFile(
                SyntaxTree syntaxTree,
                CompilationUnitSyntax root)
            {
                SemanticTimer.Get().StartTimer(SemanticTimer.Type.RoslynCS_BuildPlasticTrees);

                TreeNode plasticTree = new TreeNode(
                    FileDeclarationRoslynCS.Build(syntaxTree, root));

                ProcessExterns(plasticTree, syntaxTree, root.Externs);
                ProcessUsings(plasticTree, syntaxTree, root.Usings);
                ProcessGlobalAttributes(plasticTree, syntaxTree, root.AttributeLists);
                WalkTree(plasticTree, syntaxTree, root.Members);

                SemanticTimer.Get().StopTimer(SemanticTimer.Type.RoslynCS_BuildPlasticTrees);
                return plasticTree;
            }

            static void ProcessExterns(
                TreeNode plasticTree,
                SyntaxTree syntaxTree,
                SyntaxList<ExternAliasDirectiveSyntax> syntaxList)
            {
                foreach (ExternAliasDirectiveSyntax c in syntaxList)
                    plasticTree.AddChild(ExternDeclarationRoslynCS.Build(syntaxTree, c));
            }

            static void ProcessUsings(
                TreeNode plasticTree,
                SyntaxTree syntaxTree,
                SyntaxList<UsingDirectiveSyntax> syntaxList)
            {
                foreach (UsingDirectiveSyntax u in syntaxList)
                    plasticTree.AddChild(UsingDeclarationRoslynCS.Build(syntaxTree, u));
            }

            static void ProcessGlobalAttributes(
                TreeNode tree,
                SyntaxTree syntaxTree,
                SyntaxList<AttributeListSyntax> syntaxList)
            {
                foreach (AttributeListSyntax listSyntax in syntaxList)
                    tree.AddChild(
                        AttributeDeclarationRoslynCS.Build(syntaxTree, listSyntax));
            }

            /// <summary>
            /// Each branch tests a base type covering a family of syntax kinds, and the families do
            /// not overlap. BaseNamespaceDeclarationSyntax covers block and file-scoped namespaces,
            /// TypeDeclarationSyntax covers class, struct, interface and record, and
            /// BaseMethodDeclarationSyntax covers methods, constructors, destructors and operators.
            /// BaseFieldDeclarationSyntax covers fields and event fields, and
            /// BasePropertyDeclarationSyntax covers properties, indexers and events. Enums are not
            /// TypeDeclarationSyntax, so they have their own branch. Any other kind throws
            /// NotSupportedException, which Parse catches, so the whole file yields null.
            /// </summary>
            static void WalkTree(TreeNode parent, SyntaxTree tree, SyntaxList<MemberDeclarationSyntax> list)
            {
                foreach (MemberDeclarationSyntax memberDeclarationSyntax in list)
                {
                    if(memberDeclarationSyntax is BaseNamespaceDeclarationSyntax)
                        parent.AddChild(ProcessNamespace(tree,
                            memberDeclarationSyntax as BaseNamespaceDeclarationSyntax));
                    else if (memberDeclarationSyntax is TypeDeclarationSyntax)
                        parent.AddChild(ProcessClass(tree,
                            memberDeclarationSyntax as TypeDeclarationSyntax));
                    else if (memberDeclarationSyntax is EnumDeclarationSyntax)
                        parent.AddChild(
                            EnumDeclarationRoslynCS.Build(tree,
                                memberDeclarationSyntax as EnumDeclarationSyntax));
                    else if (memberDeclarationSyntax is BaseMethodDeclarationSyntax)
                        parent.AddChild(MethodDeclarationRoslynCS.Build(tree,
                            memberDeclarationSyntax as BaseMethodDeclarationSyntax));
                    else if (memberDeclarationSyntax is BaseFieldDeclarationSyntax)
                        parent.AddChild(FieldDeclarationRoslynCS.Build(tree,
                            memberDeclarationSyntax as BaseFieldDeclarationSyntax));
                    else if (memberDeclarationSyntax is BasePropertyDeclarationSyntax)
                        parent.AddChild(PropertyDeclarationRoslynCS.Build(tree,
                            memberDeclarationSyntax as BasePropertyDeclarationSyntax));
                    else if (memberDeclarationSyntax is DelegateDeclarationSyntax)
                        parent.AddChild(
                            DelegateDeclarationRoslynCS.Build(tree,
                                memberDeclarationSyntax as DelegateDeclarationSyntax));
                    else if (memberDeclarationSyntax is GlobalStatementSyntax)
                        parent.AddChild(
                            GlobalDeclarationRoslynCS.Build(tree,
                                memberDeclarationSyntax as GlobalStatementSyntax));
                    else if (memberDeclarationSyntax is IncompleteMemberSyntax)
                        parent.AddChild(
                            IncompleteDeclarationRoslynCS.Build(tree,
                                memberDeclarationSyntax as IncompleteMemberSyntax));
                    else
                        throw new NotSupportedException();
                }
            }

            /// <summary>
            /// A namespace carries its own externs and usings, added before its members; C# has no
            /// namespace-level attributes, so none are processed here. Nested namespaces recurse
            /// through WalkTree.
            /// </summary>
            static TreeNode ProcessNamespace(
                SyntaxTree tree,
                BaseNamespaceDeclarationSyntax namespaceDeclarationSyntax)
            {
                NamespaceDeclaration namespaceDeclaration =
                   NamespaceDeclarationRoslynCS.Build(tree, namespaceDeclarationSyntax);

                TreeNode plasticTree = new TreeNode(namespaceDeclaration);

                ProcessExterns(plasticTree, tree, namespaceDeclarationSyntax.Externs);
                ProcessUsings(plasticTree, tree, namespaceDeclarationSyntax.Usings);
                WalkTree(plasticTree, tree, namespaceDeclarationSyntax.Members);

                return plasticTree;
            }

            /// <summary>
            /// Only members are walked here, and nested types recurse through WalkTree; attributes,
            /// modifiers and the base list are captured by TypeDeclarationRoslynCS.Build.
            /// </summary>
            static TreeNode ProcessClass(SyntaxTree tree, TypeDeclarationSyntax typeDeclarationSyntax)
            {
                TypeDeclaration classDeclaration = TypeDeclarationRoslynCS.Build(tree, typeDeclarationSyntax);
                TreeNode plasticTree = new TreeNode(classDeclaration);

                WalkTree(plasticTree, tree, typeDeclarationSyntax.Members);

                return plasticTree;
            }

            #region Private Static Fields

            /// <summary>
            /// Built once by the static constructor and assigned to Declaration.EQUAL_ALIASES on
            /// every Parse; it holds the using and namespace alias groups.
            /// </summary>
            static readonly List<List<string>> mEqualAliases;
            static ILog mLog = LogManager.GetLogger("RoslynSyntaxTreeBuilderCS");
            #endregion

            #region Constructors

            static RoslynSyntaxTreeParserCS()
            {
                mEqualAliases = new List<List<string>>();
                mEqualAliases.Add(CSharpDeclarationsAlias.UsingAliases);
                mEqualAliases.Add(CSharpDeclarationsAlias.NamespaceAliases);
            }
            #endregion
        }
    }

    static class TypeDeclarationRoslynCS
    {
        /// <summary>
        /// The location span uses FullSpan, so leading and trailing trivia such as comments and
        /// blank lines fall within the type's range. The header is cut at the point chosen by
        /// GetBeginTokenStart, and the opening brace with its trivia is appended to it before the
        /// declaration is constructed.
        /// </summary>
        internal static TypeDeclaration Build(
            SyntaxTree tree, TypeDeclarationSyntax typeSyntax)
        {
            string name = typeSyntax.Identifier.ValueText;

            LocationSpan locationSpan =
                RoslynCommon.GetLocationSpan(tree, typeSyntax.FullSpan);

            List<AttributeDeclaration> attributeList = DeclarationRoslynCS.
                GetAttributeDeclarationList(typeSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.
                GetLeadingComments(typeSyntax);

            List<string> trailingComments = RoslynCommon.
                GetTrailingComments(typeSyntax);

            string header = RoslynCommon.GetHeaderFromContainerNode(
                typeSyntax, GetBeginTokenStart(typeSyntax));

            string beginSeparator = typeSyntax.OpenBraceToken.ToFullString();

            // For "record R(int X);" both braces are missing, so the end separator comes from the
            // semicolon alone; for "class A { }" without a semicolon, the semicolon part is empty.
            string endSeparator = typeSyntax.CloseBraceToken.ToFullString() +
                typeSyntax.SemicolonToken.ToFullString();

            List<string> modifiers = DeclarationRoslynCS.GetModifiers(typeSyntax.Modifiers);
            List<string> inheritances = GetInheritance(typeSyntax);

            string alias = GetAlias(typeSyntax);

            return new TypeDeclaration(
                name, alias, attributeList, leadingComments, trailingComments,
                locationSpan, header + beginSeparator, endSeparator,
                modifiers, inheritances);
        }

        /// <summary>
        /// Base types are kept as written, generic arguments included: "class A : B&lt;int&gt;,
        /// IDisposable" gives "B&lt;int&gt;" and "IDisposable". With no base list, the result is an
        /// empty list, never null.
        /// </summary>
        static List<string> GetInheritance(TypeDeclarationSyntax typeSyntax)
        {
            List<string> result = new List<string>();

            if (typeSyntax.BaseList == null)
                return result;

            foreach (BaseTypeSyntax baseSyntax in typeSyntax.BaseList.Types)
            {
                result.Add(baseSyntax.ToString());
            }

            return result;
        }

        /// <summary>
        /// RecordDeclarationSyntax also represents "record struct", so those declarations get
        /// "record". Any other TypeDeclarationSyntax subtype throws NotSupportedException, which
        /// Parse turns into a null result.
        /// </summary>
        static string GetAlias(TypeDeclarationSyntax typeSyntax)
        {
            if (typeSyntax is InterfaceDeclarationSyntax)
                return "interface";

            if (typeSyntax is StructDeclarationSyntax)
                return "struct";

            if (typeSyntax is ClassDeclarationSyntax)
                return "class";

            if (typeSyntax is RecordDeclarationSyntax)
                return "record";

            throw new NotSupportedException();
        }

        /// <summary>
        /// Prefers the opening brace. A positional record ending in ';' has no brace, so the
        /// semicolon marks where the header ends. When both tokens are missing, the brace's start
        /// is still returned, since a zero-width missing token still has a position.
        /// </summary>
        static int GetBeginTokenStart(TypeDeclarationSyntax typeSyntax)
        {
            if (!typeSyntax.OpenBraceToken.FullSpan.IsEmpty)
                return typeSyntax.OpenBraceToken.FullSpan.Start;

            if (!typeSyntax.SemicolonToken.FullSpan.IsEmpty)
                return typeSyntax.SemicolonToken.FullSpan.Start;

            return typeSyntax.OpenBraceToken.FullSpan.Start;
        }
    }

    class UsingDeclarationRoslynCS
    {
        /// <summary>
        /// The alias is "global using" only when the global keyword has text. The header is the
        /// directive's full text including trivia, and the attribute list stays null because using
        /// directives carry no attributes.
        /// </summary>
        internal static UsingDeclaration Build(
            SyntaxTree tree, UsingDirectiveSyntax usingSyntax)
        {
            // For an alias directive such as "using X = A.B;", Name holds the target "A.B", not X.
            string name = usingSyntax.Name.ToString();
            string alias = usingSyntax.GlobalKeyword.FullSpan.IsEmpty ?
                "using" : "global using";

            LocationSpan locationSpan = RoslynCommon.
                GetLocationSpan(tree, usingSyntax.FullSpan);

            List<AttributeDeclaration> attributeList = null;
            List<string> leadingComments = RoslynCommon.GetLeadingComments(usingSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(usingSyntax);

            string header = usingSyntax.ToFullString();

            return new UsingDeclaration(
                    name, alias, attributeList, leadingComments, trailingComments,
                    locationSpan, header);
        }
    }
}
