/*
 * Builds a semantic tree for Java code from a flat text description that the external Java parser
 * produced and that the descriptor carries. Parse first resets shared static settings on
 * Declaration. It then walks the description with a NodeTextDescriptors cursor:
 * GetNodeFromDescriptor hands containers to GetContainerNode, which recurses once for each child
 * it expects, and leaves to GetTerminalNode. Each node's text is cut from the original code by its
 * offset span, and GetLocationSpan converts its line and column positions to zero-based values.
 * The error text that Parse stores in mParseErrors is read later, and only when the file node
 * reports errors.
 */
using System;
using System.Collections.Generic;

using Codice.Tree;
using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class JDTSyntaxTreeBuilder : BaseExternalParser
    {
        public JDTSyntaxTreeBuilder()
        {
            // Only the jar file name is given here; JParserRunner combines it with the application
            // directory to find the file.
            mParserRunner = new JParserRunner(JAVA_PARSER_JAR);
        }

        /// <summary>
        /// Parses the specified source code. If parsing fails, return null
        /// </summary>
        /// <returns>The TreeNode describing source code.</returns>
        /// <param name="code">Code to parse</param>
        /// <param name="descriptor">File Descriptor</param>
        public override TreeNode Parse(string code, FileDescriptor descriptor)
        {
            // The timer starts before the try block, so the finally block stops it even when
            // parsing throws and null is returned.
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.JDT_BuildPlasticTrees);

            try
            {
                // These statics are shared by all declarations, so each call overwrites whatever
                // another builder, such as the PHP one, set there. They must be set before any
                // declaration below is built. Java takes its begin separator from the descriptor
                // and clears the alias and body-keyword lists.
                Declaration.BEGIN_SEPARATOR            = descriptor.BeginSeparator;
                Declaration.NOT_ALLOWED_MOVE_ALIASES   = null;
                Declaration.NOT_ALLOWED_RENAME_ALIASES = null;
                Declaration.EQUAL_ALIASES              = null;
                PropertyDeclaration.BODY_KEYWORDS      = null;
                // Kept on the instance so that ProcessFile can reach it through GetErrorList when
                // the file node is built during this same call.
                mParseErrors                           = descriptor.Errors;
                
                NodeTextDescriptors nodeDescriptors = new NodeTextDescriptors(descriptor.TreeDescriptor);
                // The cursor starts at -1, so Reset is needed before Current can be read; after
                // it, Current is the first line, which is the root node.
                nodeDescriptors.Reset();
                
                // The root call consumes the rest of the list in order through recursion.
                TreeNode resultNode = GetNodeFromDescriptor(code, nodeDescriptors);
                return resultNode;
            }
            catch (Exception ex)
            {
                // Malformed descriptions, unknown node types and out-of-range offsets all end
                // here. The error is logged and the caller gets null rather than a partial tree.
                mLog.ErrorFormat("Error parsing the code: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return null;
            }
            finally
            {
                SemanticTimer.Get().StopTimer(SemanticTimer.Type.JDT_BuildPlasticTrees);
            }
        }

        /// <summary>
        /// The cursor is not moved here; each callee reads the descriptor at the current position.
        /// </summary>
        TreeNode GetNodeFromDescriptor(string originalCode, NodeTextDescriptors nodeDescriptors)
        {
            if (nodeDescriptors.Current.IsContainer())
                return GetContainerNode(originalCode, nodeDescriptors.Current as ContainerNodeTextDescriptor, nodeDescriptors);    
            else
                return GetTerminalNode(originalCode, nodeDescriptors.Current);
        }

        TreeNode GetContainerNode(
        	string originalCode, 
        	ContainerNodeTextDescriptor nodeDescriptor,
            NodeTextDescriptors nodeDescriptors)
        {
            // REVIEW: this assumption may be too strong. But initially let's force it
            if (nodeDescriptor != nodeDescriptors.Current)
                throw new NotSupportedException();
            
            // Container text comes from two separate spans, Location and EndLocation, rather than
            // from one span that covers the children.
            string beginText = GetText(originalCode, nodeDescriptor.Location);
            string endText = GetText(originalCode, nodeDescriptor.EndLocation);
            
            TreeNode containerNode = null;

            // The three checks exclude each other. ContainerNodeTextDescriptor maps type names
            // only to File, Class or Interface, so one of them sets containerNode.
            if (nodeDescriptor.NodeType == JavaNodeTypes.File)
            {
                containerNode = new TreeNode(ProcessFile(nodeDescriptor as FileContainerTextNodeDescriptor, beginText, endText));
            }

            if (nodeDescriptor.NodeType == JavaNodeTypes.Class)
            {
                containerNode = new TreeNode(ProcessType(nodeDescriptor, beginText, endText));
            }
 
            if (nodeDescriptor.NodeType == JavaNodeTypes.Interface)
            {
                containerNode = new TreeNode(ProcessType(nodeDescriptor, beginText, endText));
            }

            // This assumption is very important
            for (int i = 0; i < nodeDescriptor.ChildrenCount; i++)
            {
                // The children are the next ChildrenCount subtrees in preorder. Example: the lines
                // file(2), package, class(1), method give the file two children, the package and
                // the class. The recursive call for the class consumes the method, so the file's
                // loop resumes after the whole class subtree.
                if (nodeDescriptors.IsEnd())
                    throw new NotSupportedException();

                // The cursor advances before the recursive call because the callee reads Current.
                nodeDescriptors.MoveNext();

                containerNode.AddChild(GetNodeFromDescriptor(originalCode, nodeDescriptors));
            }            
           
            return containerNode;
        }

        /// <summary>
        /// Enum is handled as a leaf, so no child nodes are created for its contents.
        /// </summary>
        TreeNode GetTerminalNode(string originalCode, NodeTextDescriptor nodeDescriptor)
        {
            string text = GetText(originalCode, nodeDescriptor.Location);
            
            if (nodeDescriptor.NodeType == JavaNodeTypes.Package)
                return new TreeNode(ProcessPackage(nodeDescriptor, text));

            else if (nodeDescriptor.NodeType == JavaNodeTypes.Import)
                return new TreeNode(ProcessImport(nodeDescriptor, text));    

            else if (nodeDescriptor.NodeType == JavaNodeTypes.Field)
                return new TreeNode(ProcessField(nodeDescriptor as FieldNodeTextDescriptor, text));

            else if (nodeDescriptor.NodeType == JavaNodeTypes.Method)
                return new TreeNode(ProcessMethod(nodeDescriptor as MethodNodeTextDescriptor, text));

            else if (nodeDescriptor.NodeType == JavaNodeTypes.Enum)
                return new TreeNode(ProcessEnum(nodeDescriptor, text));

            // Reached by any non-container type other than the five listed above.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The type comes from the descriptor with its brackets already removed. The start and end
        /// offsets are passed raw, unlike the text, whose end offset GetText clamps.
        /// </summary>
        FieldDeclaration ProcessField(FieldNodeTextDescriptor nodeDescriptor, string text)
        {   
            return new FieldDeclaration(
                nodeDescriptor.Identifier, 
                GetAlias(nodeDescriptor.NodeType), 
                null, 
                null, 
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                text,
                nodeDescriptor.Type,
                null,
                nodeDescriptor.Modifiers,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        MethodDeclaration ProcessMethod(MethodNodeTextDescriptor nodeDescriptor, string text)
        {
            return new MethodDeclaration(
                nodeDescriptor.Identifier, 
                GetAlias(nodeDescriptor.NodeType), 
                null, 
                null, 
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                text,
                nodeDescriptor.ReturnType,
                nodeDescriptor.Modifiers,
                GetParameters(nodeDescriptor.Parameters),
                null,
                null,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        EnumDeclaration ProcessEnum(NodeTextDescriptor nodeDescriptor, string text)
        {
            return new EnumDeclaration(
                nodeDescriptor.Identifier, 
                GetAlias(nodeDescriptor.NodeType), 
                null, 
                null, 
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                text,
                null,
                nodeDescriptor.Modifiers,
                null,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        UsingDeclaration ProcessImport(NodeTextDescriptor nodeDescriptor, string text)
        {
            return new UsingDeclaration(
                nodeDescriptor.Identifier, 
                GetAlias(nodeDescriptor.NodeType), 
                null, 
                null, 
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                text,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        /// <summary>
        /// Splits the error text on '\n' and makes one Error per non-empty line, so "a\n\nb\n"
        /// gives two errors. Returns null when Parse received no error text.
        /// </summary>
        List<Error> GetErrorList()
        {
            if (mParseErrors == null)
                return null;
            
            const char newline = '\n';
            string [] errorList = mParseErrors.Split(new char [] { newline }, StringSplitOptions.RemoveEmptyEntries);
            
            List<Error> result = new List<Error>();
            
            foreach (string error in errorList)
            {
                result.Add(new Error(error));
            }
            
            return result;
        }

        NamespaceDeclaration ProcessPackage(NodeTextDescriptor nodeDescriptor, string text)
        {
            return new NamespaceDeclaration(
                nodeDescriptor.Identifier, 
                GetAlias(nodeDescriptor.NodeType), 
                null, 
                null, 
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                text,
                null,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        /// <summary>
        /// Classes and interfaces both come through here. GetContainerNode always passes endText,
        /// which is null when its span is empty.
        /// </summary>
        TypeDeclaration ProcessType(NodeTextDescriptor nodeDescriptor, string text, string endText= null)
        {
            return new TypeDeclaration(
                nodeDescriptor.Identifier, 
                GetAlias(nodeDescriptor.NodeType), 
                null, 
                null, 
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                text,
                endText,
                nodeDescriptor.Modifiers,
                null,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        FileDeclaration ProcessFile(
            FileContainerTextNodeDescriptor nodeDescriptor,
            string beginText,
            string endText)
        {
            List<Error> errors = null;
            // The list is built only when the file descriptor's flag is true; otherwise null is
            // passed even if error text exists.
            if (nodeDescriptor.HasErrors)
                errors = GetErrorList();
            
            return new FileDeclaration(
                Language.Java,
                null, 
                GetLocationSpan(nodeDescriptor.LocationSpan),
                beginText,
                endText,
                errors,
                nodeDescriptor.Location.StartOffSet,
                nodeDescriptor.Location.EndOffSet);
        }

        /// <summary>
        /// The alias is the enum member's name in lower case, so JavaNodeTypes.Method gives
        /// "method".
        /// </summary>
        string GetAlias(JavaNodeTypes type)
        {
            return type.ToString().ToLower();
        }

        List<ParameterDeclaration> GetParameters(List<FormalParameter> formalParameters)
        {
            // The list is pre-sized and keeps the descriptor's parameter order; an empty input
            // gives an empty list.
            List<ParameterDeclaration> result = new List<ParameterDeclaration>(formalParameters.Count);
            foreach (FormalParameter parameter in formalParameters)
            {
                result.Add(new ParameterDeclaration(parameter.Type, parameter.Name));
            }
            return result;
        }

        LocationSpan GetLocationSpan(NodeLocationSpan nodeLocationSpan)
        {
            // Lines are decremented by one, the end column is incremented by one, and all four
            // values are clamped at 0. Example: start 1:0 and end 3:4 give (0, 0, 2, 5), and a
            // line of 0 gives 0 rather than -1.
            int startLine = GetValidPosition(nodeLocationSpan.StartLocation.Line - 1);
            int startColumn = GetValidPosition(nodeLocationSpan.StartLocation.Column);

            int endLine = GetValidPosition(nodeLocationSpan.EndLocation.Line - 1);
            int endColumn = GetValidPosition(nodeLocationSpan.EndLocation.Column + 1);

            return new LocationSpan(startLine, startColumn, endLine, endColumn);
        }

        int GetValidPosition(int position)
        {
            return Math.Max(0, position);
        }

        string GetText(string originalCode, NodeSpan location)
        {
            // The end offset is inclusive and is clamped to the last character. Example: for 10
            // characters of code and the span [3,20], the end becomes 9 and the length 7, so
            // characters 3 to 9 are returned.
            int endOffSet = location.EndOffSet;
            if (endOffSet >= originalCode.Length)
                endOffSet = originalCode.Length - 1;

            int length = endOffSet - location.StartOffSet + 1;

            // Empty or inverted spans give null rather than an empty string. For empty code the
            // end becomes -1, so a span starting at 0 also gives null.
            if (length <= 0)
                return null;

            return originalCode.Substring(location.StartOffSet, length);
        }

        static readonly ILog mLog = LogManager.GetLogger("JDTSyntaxTreeBuilder");

        /// <summary>
        /// Overwritten by every Parse call and read during that call's tree build.
        /// </summary>
        string mParseErrors;

        const string JAVA_PARSER_JAR = "javaparser.jar";
    }
}
