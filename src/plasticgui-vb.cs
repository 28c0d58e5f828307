/*
 * Turns Visual Basic source text into a tree of Codice.Tree declaration nodes, using Roslyn's VB
 * parser. RoslynSyntaxTreeBuilderVB.Parse first resets static settings on Codice.Tree.Declaration
 * and PropertyDeclaration, then parses the text. It builds a root file node and appends option,
 * import and global-attribute children in that order, followed by the members. WalkTree dispatches
 * each member statement by its syntax type to a builder class, and recurses into namespaces and
 * types so that nested members become children. Block builders reuse the header builders for
 * identifier, alias, type, modifiers and parameters, then replace span, comments and text with
 * those of the whole block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.CodeAnalysis.VisualBasic;

using Codice.LogWrapper;
using System.Runtime.CompilerServices;

namespace Codice.CM.SemanticMerge
{
    /// <summary>
    /// Maps Visual Basic method headers and method blocks to MethodDeclaration nodes. Four header
    /// kinds are handled: Sub New, Sub/Function, Declare and Operator. GetIdentifier, GetAlias and
    /// GetAsClause share the same four-way dispatch and throw NotSupportedException for any other
    /// kind, so all three must be extended together.
    /// </summary>
    internal static class MethodDeclarationRoslynVB
    {
        /// <summary>
        /// Builds a declaration from a header alone, such as an interface member or a Declare
        /// statement, and is also the first step of the block overload. Span, comments and footer
        /// all come from the header's own full span.
        /// </summary>
        internal static Codice.Tree.MethodDeclaration Build(
            SyntaxTree tree, MethodBaseSyntax methodBaseSyntax)
        {
            string identifier = GetIdentifier(methodBaseSyntax);

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, methodBaseSyntax.FullSpan);

            List<Codice.Tree.AttributeDeclaration> attributeDeclarations =
                DeclarationRoslynVB.GetAttributeDeclarationList(
                    methodBaseSyntax.AttributeLists);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodBaseSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodBaseSyntax);

            // With no body to hold the text, the footer carries the header's entire text, leading
            // and trailing trivia included.
            string footer = methodBaseSyntax.ToFullString();

            string alias = GetAlias(methodBaseSyntax);

            // Constructors yield a null As clause here, and a Sub statement's AsClause is also
            // null in Roslyn, so the type comes from a null clause in both cases.
            string type = DeclarationRoslynVB.GetType(GetAsClause(methodBaseSyntax));

            List<string> modifiers = DeclarationRoslynVB.GetModifiers(
                methodBaseSyntax.Modifiers);

            List<Codice.Tree.ParameterDeclaration> parameters = DeclarationRoslynVB.GetParameters(
                methodBaseSyntax.ParameterList);

            // The final argument is the body, which is null because a header has none.
            return new Codice.Tree.MethodDeclaration(identifier, alias,
                attributeDeclarations, leadingComments, trailingComments,
                locationSpan, footer, type, modifiers, parameters, null, null);
        }

        /// <summary>
        /// Builds a declaration for a method with a body: constructor, Sub/Function or operator
        /// block. Identifier, alias, attributes, return type, modifiers and parameters are taken
        /// from the header built by the other overload. Span, comments and footer are recomputed
        /// over the whole block, from the header through the End statement.
        /// </summary>
        internal static Codice.Tree.MethodDeclaration Build(
            SyntaxTree tree, MethodBlockBaseSyntax methodBaseSyntax)
        {
            // The span, comments and footer of this header-only result are discarded below; only
            // its identity fields are carried over.
            Codice.Tree.MethodDeclaration basicMethodDeclaration = Build(tree, methodBaseSyntax.BlockStatement);

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, methodBaseSyntax.FullSpan);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodBaseSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodBaseSyntax);

            string footer = methodBaseSyntax.ToFullString();

            string body = GetBody(methodBaseSyntax);

            return new Codice.Tree.MethodDeclaration(basicMethodDeclaration.Identifier,
                basicMethodDeclaration.Alias, basicMethodDeclaration.AttributeDeclarations, 
                leadingComments, trailingComments, locationSpan, footer,
                basicMethodDeclaration.ReturnType, basicMethodDeclaration.Modifiers,
                basicMethodDeclaration.Parameters, null, body);
        }

        /// <summary>
        /// Returns the name that identifies the member within its parent. Every constructor is
        /// named "New", so overloaded constructors share one identifier.
        /// </summary>
        static string GetIdentifier(MethodBaseSyntax methodBaseSyntax)
        {
            if (methodBaseSyntax is SubNewStatementSyntax)
            {
                return "New";
            }

            if (methodBaseSyntax is MethodStatementSyntax)
            {
                var methodSyntax = methodBaseSyntax as MethodStatementSyntax;
                // Token ToString keeps the escaping brackets of an escaped name such as [Stop],
                // while the Declare branch below uses ValueText, which drops them.
                return methodSyntax.Identifier.ToString();
            }

            if (methodBaseSyntax is DeclareStatementSyntax)
            {
                var methodSyntax = methodBaseSyntax as DeclareStatementSyntax;
                return methodSyntax.Identifier.ValueText;
            }

            if (methodBaseSyntax is OperatorStatementSyntax)
            {
                var methodSyntax = methodBaseSyntax as OperatorStatementSyntax;
                // The keyword's full string includes its trailing space. For "Public Shared
                // Operator +(a As T, b As T)" this gives "Operator +", and every overload of the
                // same operator gets that identifier.
                return methodSyntax.OperatorKeyword.ToFullString() +
                    methodSyntax.OperatorToken.ValueText;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the category label stored as the declaration's alias; the label depends only on
        /// the header's syntax class.
        /// </summary>
        static string GetAlias(MethodBaseSyntax methodBaseSyntax)
        {
            if (methodBaseSyntax is SubNewStatementSyntax)
            {
                return "Constructor";
            }

            if (methodBaseSyntax is MethodStatementSyntax)
            {
                return "Method";
            }

            if (methodBaseSyntax is DeclareStatementSyntax)
            {
                return "Extern";
            }

            if (methodBaseSyntax is OperatorStatementSyntax)
            {
                return "Operator";
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the As clause that carries the declared return type, or null for constructors,
        /// which cannot have one.
        /// </summary>
        static AsClauseSyntax GetAsClause(MethodBaseSyntax methodBaseSyntax)
        {
            if (methodBaseSyntax is SubNewStatementSyntax)
            {
                return null;
            }

            if (methodBaseSyntax is MethodStatementSyntax)
            {
                MethodStatementSyntax methodSyntax = methodBaseSyntax as MethodStatementSyntax;
                return methodSyntax.AsClause;
            }

            if (methodBaseSyntax is DeclareStatementSyntax)
            {
                DeclareStatementSyntax methodSyntax = methodBaseSyntax as DeclareStatementSyntax;
                return methodSyntax.AsClause;
            }

            if (methodBaseSyntax is OperatorStatementSyntax)
            {
                OperatorStatementSyntax methodSyntax = methodBaseSyntax as OperatorStatementSyntax;
                return methodSyntax.AsClause;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Concatenates three parts: what DeclarationRoslynVB.GetBeginTerminator yields for the
        /// header, the text of the statements, and the End statement with its trivia. The header
        /// text itself is left out, since the block's footer already holds the full text.
        /// </summary>
        static string GetBody(MethodBlockBaseSyntax methodSyntax)
        {
            string result = DeclarationRoslynVB.GetBeginTerminator(methodSyntax.BlockStatement);
            result += DeclarationRoslynVB.GetStatementsText(methodSyntax.Statements);
            result += methodSyntax.EndBlockStatement.ToFullString();

            return result;
        }
    }

    /// <summary>
    /// Builds the node for a Namespace block. ProcessNamespace walks the members separately and
    /// adds them as children.
    /// </summary>
    internal static class NamespaceDeclarationRoslynVB
    {
        internal static Codice.Tree.NamespaceDeclaration Build(
            SyntaxTree tree, NamespaceBlockSyntax namespaceSyntax)
        {
            string identifier = GetNamespaceIdentifier(namespaceSyntax.NamespaceStatement.Name);

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, namespaceSyntax.FullSpan);

            // Namespaces carry no attributes, so the attribute list is null rather than empty.
            List<Codice.Tree.AttributeDeclaration> attributeDeclarations = null;

            List<string> leadingComments = RoslynCommon.GetLeadingComments(namespaceSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(namespaceSyntax);

            // The header runs from the block's start through the end of the Namespace line's full
            // span, so the Namespace line's trailing trivia is part of the header.
            string header = RoslynCommon.GetHeaderFromContainerNode(namespaceSyntax,
                namespaceSyntax.NamespaceStatement.FullSpan.End);

            // The footer is only the End Namespace statement with its trivia; the members between
            // header and footer belong to child nodes.
            string footer = namespaceSyntax.EndNamespaceStatement.ToFullString();

            return new Codice.Tree.NamespaceDeclaration(identifier, "Namespace",
                attributeDeclarations, leadingComments, trailingComments,
                locationSpan, header, footer);
        }

        /// <summary>
        /// Cuts the name's text at the first apostrophe (the VB comment character), removes CR and
        /// LF, and trims. For example, "Outer.Inner ' note" becomes "Outer.Inner". When there is no
        /// apostrophe, Split returns the whole string as element 0.
        /// </summary>
        static string GetNamespaceIdentifier(NameSyntax name)
        {
            return name.ToString().Split(new char[]{'\''})[0].Replace("\r", "").Replace("\n", "").Trim();
        }
    }

    /// <summary>
    /// Builds the node for an Option statement. The identifier is the statement text without
    /// trivia, e.g. "Option Strict On", while the body keeps the full text with trivia. Two
    /// identical Option lines therefore share an identifier.
    /// </summary>
    internal static class OptionDeclarationRoslynVB
    {
        internal static Codice.Tree.OptionDeclaration Build(
            SyntaxTree tree, OptionStatementSyntax optionSyntax)
        {
            string identifier = optionSyntax.ToString();

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, optionSyntax.FullSpan);

            List<Codice.Tree.AttributeDeclaration> attributeDeclarations = null;

            List<string> leadingComments = RoslynCommon.GetLeadingComments(optionSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(optionSyntax);

            string body = optionSyntax.ToFullString();

            return new Codice.Tree.OptionDeclaration(identifier, "Option",
                attributeDeclarations, leadingComments, trailingComments,
                locationSpan, body);
        }
    }

    /// <summary>
    /// Builds PropertyDeclaration nodes for property statements, property blocks and event blocks
    /// with custom accessors. Event blocks are modelled as properties with the alias "Event
    /// Property".
    /// </summary>
    internal class PropertyDeclarationRoslynVB
    {
        /// <summary>
        /// Handles a property declared without accessor blocks, for example an auto-implemented or
        /// interface property. The body argument is null.
        /// </summary>
        internal static Codice.Tree.PropertyDeclaration Build(
            SyntaxTree tree, PropertyStatementSyntax propertyStatementSyntax)
        {
            string identifier = propertyStatementSyntax.Identifier.ValueText;

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, propertyStatementSyntax.FullSpan);

            List<Codice.Tree.AttributeDeclaration> attributeDeclarations =
                DeclarationRoslynVB.GetAttributeDeclarationList(
                    propertyStatementSyntax.AttributeLists);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(propertyStatementSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(propertyStatementSyntax);

            string footer = propertyStatementSyntax.ToFullString();

            string type = DeclarationRoslynVB.GetType(
                propertyStatementSyntax.AsClause);

            List<string> modifiers = DeclarationRoslynVB.GetModifiers(
                propertyStatementSyntax.Modifiers);

            string alias = GetAlias(propertyStatementSyntax);

            return new Codice.Tree.PropertyDeclaration(identifier, alias,
                attributeDeclarations, leadingComments, trailingComments,
                locationSpan, footer, type, null, modifiers);
        }

        /// <summary>
        /// Follows the same pattern as the method block builder: identity fields come from the
        /// statement overload, and span, comments and footer are recomputed over the whole block
        /// through End Property.
        /// </summary>
        internal static Codice.Tree.PropertyDeclaration Build(
            SyntaxTree tree, PropertyBlockSyntax propertySyntax)
        {
            Codice.Tree.PropertyDeclaration basicPropertyDeclaration = Build(
                tree, propertySyntax.PropertyStatement);

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, propertySyntax.FullSpan);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(propertySyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(propertySyntax);

            string footer = propertySyntax.ToFullString();

            string body = GetBody(propertySyntax);

            return new Codice.Tree.PropertyDeclaration(basicPropertyDeclaration.Identifier,
                basicPropertyDeclaration.Alias, basicPropertyDeclaration.AttributeDeclarations,
                leadingComments, trailingComments, locationSpan, footer,
                basicPropertyDeclaration.Type, body, basicPropertyDeclaration.Modifiers);
        }

        /// <summary>
        /// An event block is built field by field from its EventStatement rather than through the
        /// statement overload, which accepts only PropertyStatementSyntax. Span, comments and
        /// footer cover the whole block through End Event.
        /// </summary>
        internal static Codice.Tree.PropertyDeclaration Build(
            SyntaxTree tree, EventBlockSyntax eventBlockSyntax)
        {
            string identifier = eventBlockSyntax.EventStatement.Identifier.ValueText;
            
            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, eventBlockSyntax.FullSpan);
            
            List<Codice.Tree.AttributeDeclaration> attributeDeclarations =
                DeclarationRoslynVB.GetAttributeDeclarationList(
                    eventBlockSyntax.EventStatement.AttributeLists);
            
            List<string> leadingComments = RoslynCommon.GetLeadingComments(eventBlockSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(eventBlockSyntax);
            
            string footer = eventBlockSyntax.ToFullString();
            
            string type = DeclarationRoslynVB.GetType(
                eventBlockSyntax.EventStatement.AsClause);
            
            List<string> modifiers = DeclarationRoslynVB.GetModifiers(
                eventBlockSyntax.EventStatement.Modifiers);
            
            string alias = GetAlias(eventBlockSyntax.EventStatement);
            string body = GetBody(eventBlockSyntax);
            
            return new Codice.Tree.PropertyDeclaration(identifier, alias,
                attributeDeclarations, leadingComments, trailingComments,
                locationSpan, footer, type, body, modifiers);
        }

        /// <summary>
        /// Returns "Event Property" for an event statement. Otherwise it treats the input as a
        /// property statement and returns "Indexer Property" when the property declares at least
        /// one parameter. For example, "Default Property Item(index As Integer)" has one parameter
        /// and gets the indexer alias, while "Property Name As String" gets "Property".
        /// </summary>
        static string GetAlias(DeclarationStatementSyntax declarationSyntax)
        {
            if (declarationSyntax is EventStatementSyntax)
                return "Event Property";

            PropertyStatementSyntax propertySyntax = declarationSyntax as PropertyStatementSyntax;
            if (DeclarationRoslynVB.GetParameters(propertySyntax.ParameterList).Count > 0)
                return "Indexer Property";

            return "Property";
        }

        /// <summary>
        /// Builds the body from the header terminator, the text of the Get/Set accessor blocks, and
        /// End Property with its trivia. Like the method body, it excludes the Property line.
        /// </summary>
        static string GetBody(PropertyBlockSyntax propertySyntax)
        {
            string result = DeclarationRoslynVB.GetBeginTerminator(propertySyntax.PropertyStatement);
            result += DeclarationRoslynVB.GetStatementsText(propertySyntax.Accessors);
            result += propertySyntax.EndPropertyStatement.ToFullString();

            return result;
        }

        /// <summary>
        /// Builds the body in the same three parts, using the AddHandler/RemoveHandler/RaiseEvent
        /// accessor blocks and End Event.
        /// </summary>
        static string GetBody(EventBlockSyntax eventBlockSyntax)
        {
            string result = DeclarationRoslynVB.GetBeginTerminator(eventBlockSyntax.EventStatement);
            result += DeclarationRoslynVB.GetStatementsText(eventBlockSyntax.Accessors);
            result += eventBlockSyntax.EndEventStatement.ToFullString();

            return result;
        }
    }

    /// <summary>
    /// Public IParser entry point for Visual Basic; it forwards each Parse call to the nested
    /// static parser.
    /// </summary>
    public class RoslynSyntaxTreeBuilderVB : IParser
    {
        /// <summary>
        /// A static constructor runs once, before the first instance of this type is created, so
        /// the resolver is installed before any Parse call.
        /// </summary>
        static RoslynSyntaxTreeBuilderVB()
        {
            RoslynAssemblyResolver.InstallAssemblyResolver();
        }

        public Codice.Tree.TreeNode Parse(string code)
        {
            return RoslynSyntaxTreeParserVB.Parse(code);
        }
    
        static class RoslynSyntaxTreeParserVB
        {
            internal static Codice.Tree.TreeNode Parse(string code)
            {
                // The timer is stopped in the finally block, so it stops whether parsing returns a
                // tree or fails into the catch.
                SemanticTimer.Get().StartTimer(SemanticTimer.Type.RoslynVB_BuildSyntaxTrees);

                try
                {
                    // These are static fields of the declaration classes, so the values set here
                    // apply process-wide and are reassigned at the start of every parse rather
                    // than once.
                    Codice.Tree.Declaration.BEGIN_SEPARATOR = null;
                    Codice.Tree.Declaration.NOT_ALLOWED_MOVE_ALIASES = null;
                    Codice.Tree.Declaration.NOT_ALLOWED_RENAME_ALIASES = null;
                    Codice.Tree.Declaration.EQUAL_ALIASES = null;
                    // Keywords that can appear in Visual Basic property bodies: the assignment
                    // sign, accessor and End keywords, access modifiers, Return and the setter's
                    // value name.
                    Codice.Tree.PropertyDeclaration.BODY_KEYWORDS =
                        new string[] { "=", "Get", "End", "Friend", "Private",
                         "Protected", "Return", "Set", "value" };

                    // Roslyn does not throw on syntax errors; malformed code still yields a tree
                    // with placeholder nodes. Those nodes reach WalkTree as incomplete members or
                    // other statements.
                    SyntaxTree tree =
                            VisualBasicSyntaxTree.ParseText(
                                code, VisualBasicParseOptions.Default.WithLanguageVersion(LanguageVersion.VisualBasic16_9));

                    CompilationUnitSyntax root = tree.GetRoot()
                        as CompilationUnitSyntax;

                    return GetProcessFile(tree, root);
                }
                catch (Exception e)
                {
                    // Any exception from parsing or from a builder, such as NotSupportedException
                    // for an unexpected syntax kind, is logged here. Parse then returns null, so
                    // callers must expect a null tree.
                    mLog.ErrorFormat("Error parsing the code: {0}", e.Message);
                    mLog.DebugFormat("Stack trace: {0}", e.StackTrace);
                    return null;
                }
                finally
                {
                    SemanticTimer.Get().StopTimer(SemanticTimer.Type.RoslynVB_BuildSyntaxTrees);
                }
            }

            /// <summary>
            /// Builds the file's root node and appends its children in a fixed order: options, then
            /// imports, then global attributes, then members. This matches the order Visual Basic
            /// requires for them in a file.
            /// </summary>
            static Codice.Tree.TreeNode GetProcessFile(SyntaxTree syntaxTree, CompilationUnitSyntax root)
            {
                SemanticTimer.Get().StartTimer(SemanticTimer.Type.RoslynVB_BuildPlasticTrees);

                Codice.Tree.TreeNode result = new Codice.Tree.TreeNode(
                    FileDeclarationRoslynVB.Build(syntaxTree, root));

                ProcessOptions(result, syntaxTree, root.Options);
                ProcessUsings(result, syntaxTree, root.Imports);
                ProcessGlobalAttributes(result, syntaxTree, root.Attributes);
                WalkTree(result, syntaxTree, root.Members);

                SemanticTimer.Get().StopTimer(SemanticTimer.Type.RoslynVB_BuildPlasticTrees);

                return result;
            }
    
            /// <summary>
            /// Adds one child per Imports statement, so "Imports A, B" on one line becomes a single
            /// node.
            /// </summary>
            static void ProcessUsings(
                Codice.Tree.TreeNode tree,
                SyntaxTree syntaxTree,
                SyntaxList<ImportsStatementSyntax> syntaxList)
            {
                for (int i = 0; i < syntaxList.Count; i++)
                {
                    tree.AddChild(ImportDeclarationRoslynVB.Build(
                        syntaxTree, syntaxList[i]));
                }
            }
    
            static void ProcessOptions(
                Codice.Tree.TreeNode tree,
                SyntaxTree syntaxTree,
                SyntaxList<OptionStatementSyntax> syntaxList)
            {
                for (int i = 0; i < syntaxList.Count; i++)
                {
                    tree.AddChild(OptionDeclarationRoslynVB.Build(
                        syntaxTree, syntaxList[i]));
                }
            }

            /// <summary>
            /// Adds one child per attribute list. "&lt;Assembly: A, B&gt;" therefore yields one
            /// node, while two separate attribute lines yield two.
            /// </summary>
            static void ProcessGlobalAttributes(
                Codice.Tree.TreeNode tree,
                SyntaxTree syntaxTree,
                SyntaxList<AttributesStatementSyntax> syntaxList)
            {
                for (int i = 0; i < syntaxList.Count; i++)
                {
                    foreach(AttributeListSyntax attributeListSyntax in
                        syntaxList[i].AttributeLists)
                    {
                        tree.AddChild(AttributeDeclarationRoslynVB.Build(
                            syntaxTree, attributeListSyntax));
                    }
                }
            }
    
            /// <summary>
            /// Dispatches each member statement to the builder for its syntax type and adds the
            /// result under the parent. The order of the checks matters because several of these
            /// syntax classes derive from others.
            /// </summary>
            static void WalkTree(
                Codice.Tree.TreeNode parent,
                SyntaxTree tree,
                SyntaxList<StatementSyntax> list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    StatementSyntax statementSyntax = list[i];

                    if (statementSyntax is NamespaceBlockSyntax)
                    {
                        parent.AddChild(ProcessNamespace(
                            tree, statementSyntax as NamespaceBlockSyntax));
                        continue;
                    }

                    if (statementSyntax is TypeBlockSyntax)
                    {
                        parent.AddChild(ProcessType(
                            tree, statementSyntax as TypeBlockSyntax));
                        continue;
                    }

                    if (statementSyntax is EnumBlockSyntax)
                    {
                        parent.AddChild(EnumDeclarationRoslynVB.Build(
                            tree, statementSyntax as EnumBlockSyntax));
                        continue;
                    }

                    if (statementSyntax is FieldDeclarationSyntax)
                    {
                        parent.AddChild(FieldDeclarationRoslynVB.Build(
                            tree, statementSyntax as FieldDeclarationSyntax));
                        continue;
                    }

                    // An event declared without accessor blocks is treated as a field, whereas an
                    // event block with accessors goes to the property builder further down.
                    if (statementSyntax is EventStatementSyntax)
                    {
                        parent.AddChild(FieldDeclarationRoslynVB.Build(
                            tree, statementSyntax as EventStatementSyntax));
                        continue;
                    }

                    if (statementSyntax is DelegateStatementSyntax)
                    {
                        parent.AddChild(DelegateDeclarationRoslynVB.Build(
                            tree, statementSyntax as DelegateStatementSyntax));
                        continue;
                    }

                    if (statementSyntax is PropertyStatementSyntax)
                    {
                        parent.AddChild(PropertyDeclarationRoslynVB.Build(
                            tree, statementSyntax as PropertyStatementSyntax));
                        continue;
                    }

                    if (statementSyntax is PropertyBlockSyntax)
                    {
                        parent.AddChild(PropertyDeclarationRoslynVB.Build(
                            tree, statementSyntax as PropertyBlockSyntax));
                        continue;
                    }

                    if (statementSyntax is EventBlockSyntax)
                    {
                        parent.AddChild(PropertyDeclarationRoslynVB.Build(
                            tree, statementSyntax as EventBlockSyntax));
                        continue;
                    }

                    // EventStatementSyntax, DelegateStatementSyntax and PropertyStatementSyntax
                    // all derive from MethodBaseSyntax in Roslyn, so this check must stay after
                    // theirs. Otherwise those statements would reach the method builder, whose
                    // helpers throw NotSupportedException for them. Lambda and accessor headers
                    // are excluded for the same reason.
                    if (statementSyntax is MethodBaseSyntax &&
                        !(statementSyntax is LambdaHeaderSyntax) &&
                        !(statementSyntax is AccessorStatementSyntax))
                    {
                        parent.AddChild(MethodDeclarationRoslynVB.Build(
                            tree, statementSyntax as MethodBaseSyntax));
                        continue;
                    }

                    // Method, constructor and operator blocks that have bodies.
                    if (statementSyntax is MethodBlockBaseSyntax)
                    {
                        parent.AddChild(MethodDeclarationRoslynVB.Build(
                            tree, statementSyntax as MethodBlockBaseSyntax));
                        continue;
                    }

                    // IncompleteMemberSyntax is Roslyn's placeholder for a member it could not
                    // parse, for example a stray attribute or a modifier with no declaration after
                    // it.
                    if (statementSyntax is IncompleteMemberSyntax)
                    {
                        parent.AddChild(IncompleteDeclarationRoslynVB.Build(
                            tree, statementSyntax as IncompleteMemberSyntax));
                        continue;
                    }

                    // Any other non-null statement is also kept as an incomplete declaration, so
                    // no source text under a container is dropped from the tree.
                    if (statementSyntax != null)
                    {
                        parent.AddChild(IncompleteDeclarationRoslynVB.Build(
                            tree, statementSyntax));
                        continue;
                    }

                    // Reached only when the list holds a null element, because every non-null
                    // statement is handled above.
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Creates the namespace node and walks its members into it, so nested namespaces and
            /// types recurse through WalkTree.
            /// </summary>
            static Codice.Tree.TreeNode ProcessNamespace(
                SyntaxTree syntaxTree, NamespaceBlockSyntax namespaceBlockSyntax)
            {
                Codice.Tree.NamespaceDeclaration namespaceDeclaration =
                    NamespaceDeclarationRoslynVB.Build(
                        syntaxTree, namespaceBlockSyntax);

                Codice.Tree.TreeNode result = new Codice.Tree.TreeNode(namespaceDeclaration);

                WalkTree(result, syntaxTree, namespaceBlockSyntax.Members);

                return result;
            }

            /// <summary>
            /// Creates the type node and walks its members into it, so nested types and their
            /// members become children of this node.
            /// </summary>
            static Codice.Tree.TreeNode ProcessType(
                SyntaxTree syntaxTree, TypeBlockSyntax typeBlockSyntax)
            {
                Codice.Tree.TypeDeclaration typeDeclaration =
                    TypeDeclarationRoslynVB.Build(syntaxTree, typeBlockSyntax);

                Codice.Tree.TreeNode result = new Codice.Tree.TreeNode(typeDeclaration);

                WalkTree(result, syntaxTree, typeBlockSyntax.Members);

                return result;
            }

            /// <summary>
            /// Shared by every parse; used only to report failures in the catch block.
            /// </summary>
            static ILog mLog = LogManager.GetLogger("RoslynSyntaxTreeBuilderVB");
        }
    }

    /// <summary>
    /// Builds the node for a Class, Structure, Interface or Module block; the members are added as
    /// children by ProcessType.
    /// </summary>
    internal static class TypeDeclarationRoslynVB
    {
        internal static Codice.Tree.TypeDeclaration Build(
            SyntaxTree tree, TypeBlockSyntax typeSyntax)
        {
            string identifier = typeSyntax.BlockStatement.Identifier.ValueText;

            Codice.Tree.LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, typeSyntax.FullSpan);

            List<Codice.Tree.AttributeDeclaration> attributeDeclarations =
                DeclarationRoslynVB.GetAttributeDeclarationList(
                    typeSyntax.BlockStatement.AttributeLists);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(typeSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(typeSyntax);

            // The header ends where the first member's full span starts, which includes that
            // member's leading trivia, or where the End statement starts if there are no members.
            // For a class with an Inherits line followed by a Sub, the header covers the Class and
            // Inherits lines and stops at the trivia before the Sub.
            int bodyStartIndicatorPos = typeSyntax.Members.Count > 0 ?
                typeSyntax.Members[0].FullSpan.Start :
                typeSyntax.EndBlockStatement.FullSpan.Start;

            string header = RoslynCommon.GetHeaderFromContainerNode(
                typeSyntax, bodyStartIndicatorPos);

            // Stays empty, so the text passed below is just the header; the member text lives in
            // the child nodes.
            string typeBody = String.Empty;

            string footer = typeSyntax.EndBlockStatement.ToFullString();

            List<string> modifiers = DeclarationRoslynVB.GetModifiers(
                typeSyntax.BlockStatement.Modifiers);

            // Base and implemented types as source text, Inherits first and then Implements. For
            // "Inherits Base" plus "Implements IA, IB", this gives Base, IA, IB.
            List<string> typeInheritance = GetInheritance(typeSyntax);

            string alias = GetAlias(typeSyntax);

            return new Codice.Tree.TypeDeclaration(identifier, alias,
                attributeDeclarations, leadingComments, trailingComments,
                locationSpan, header + typeBody, footer, modifiers, typeInheritance);
        }

        /// <summary>
        /// Maps the block's syntax class to its Visual Basic keyword, which becomes the type's
        /// alias.
        /// </summary>
        static string GetAlias(TypeBlockSyntax typeSyntax)
        {
            if (typeSyntax is StructureBlockSyntax)
            {
                return "Structure";
            }

            if (typeSyntax is InterfaceBlockSyntax)
            {
                return "Interface";
            }

            if (typeSyntax is ClassBlockSyntax)
            {
                return "Class";
            }

            if (typeSyntax is ModuleBlockSyntax)
            {
                return "Module";
            }

            throw new NotSupportedException();
        }

        static List<string> GetInheritance(TypeBlockSyntax typeSyntax)
        {
            List<string> result = new List<string>();

            // A type with no Inherits or Implements statements gets an empty list, never null.
            if (!HasInheritance(typeSyntax))
                return result;

            foreach (InheritsStatementSyntax inherits in typeSyntax.Inherits)
                AddInheritance(result, inherits.Types);

            foreach (ImplementsStatementSyntax impl in typeSyntax.Implements)
                AddInheritance(result, impl.Types);

            return result;
        }

        static bool HasInheritance(TypeBlockSyntax typeSyntax)
        {
            return typeSyntax.Inherits.Count > 0 ||
                typeSyntax.Implements.Count > 0;
        }

        /// <summary>
        /// Appends each type's text without trivia, so a generic base is kept as written, e.g.
        /// "List(Of Integer)".
        /// </summary>
        static void AddInheritance(
            List<string> inheritance,
            SeparatedSyntaxList<TypeSyntax> typeSyntaxList)
        {
            foreach (TypeSyntax typeSyntax in typeSyntaxList)
                inheritance.Add(typeSyntax.ToString());
        }
    }
}
