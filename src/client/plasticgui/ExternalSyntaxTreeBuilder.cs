/*
 * Builds a Codice.Tree syntax tree from a FileDescriptor produced by the external parser, cutting
 * each declaration's text out of the original source by the descriptor's character offsets. Parse
 * times the work and turns any exception into a null tree. GetProcessFile creates the file node,
 * then WalkTree and ProcessContainerDeclaration recurse through container descriptors while
 * ProcessDeclaration builds leaf declarations. Line and column positions become zero-based,
 * clamped LocationSpans, and parser-reported errors become Error objects on the file declaration.
 * Finally the tree's full text is compared with the source to flag files whose declarations do not
 * reproduce it exactly.
 */
using Codice.Tree;
using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class ExternalSyntaxTreeBuilder : BaseExternalParser
    {
        /// <summary>
        /// When the flag is set, every processed node is logged at debug level together with its
        /// text, header or footer.
        /// </summary>
        public ExternalSyntaxTreeBuilder(bool isParserLogEnabled)
        {
            mIsParserLogEnabled = isParserLogEnabled;
            mParserRunner = new ExternalParserRunner();
        }

        /// <summary>
        /// Returns null instead of throwing when the descriptor does not fit the code, for example
        /// a missing span or an offset outside it; the finally block stops the timer in every case.
        /// </summary>
        public override TreeNode Parse(string code, FileDescriptor descriptor)
        {
            SemanticTimer.Get().StartTimer(
                SemanticTimer.Type.External_BuildPlasticTrees);

            mLog.Debug("Obtaining the syntax tree from the descriptor file");

            try
            {
                return GetProcessFile(
                    Language.External, code, descriptor, mIsParserLogEnabled);
            }
            catch (System.Exception ex)
            {
                mLog.DebugFormat("Error obtaining the syntax tree from the descriptor file: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return null;
            }
            finally
            {
                SemanticTimer.Get().StopTimer(
                    SemanticTimer.Type.External_BuildPlasticTrees);
            }
        }

        /// <summary>
        /// Protected and static so derived parsers can build a tree for another Language from the
        /// same descriptor format.
        /// </summary>
        protected static TreeNode GetProcessFile(
            Language language, string code, FileDescriptor rootDescriptor, bool isParserLogEnabled)
        {
            FileDeclaration fileDeclaration = ProcessFileDeclaration(
                language, code, rootDescriptor, isParserLogEnabled);

            TreeNode result = new TreeNode(fileDeclaration);

            WalkTree(code, result, rootDescriptor.Children, isParserLogEnabled);

            // Set only after the whole tree is built, because GetFullText needs every child in
            // place.
            fileDeclaration.IsUnrebuiltFile = IsUnrebuiltFile(code, result);

            return result;
        }

        /// <summary>
        /// The file node gets an empty header and takes only its footer from the code; a null
        /// FooterSpan throws here, which Parse turns into a null tree.
        /// </summary>
        static FileDeclaration ProcessFileDeclaration(
            Language language, string code, FileDescriptor descriptor, bool isParserLogEnabled)
        {
            LocationSpan locationSpan = GetLocationSpan(descriptor.LocationSpan);
            string footerText = GetText(code, descriptor.FooterSpan);

            if (isParserLogEnabled)
                LogDeclaration.ForFile(descriptor, footerText);

            System.Collections.Generic.List<Error> errorList =
                GetErrorList(descriptor.HasParsingErrorsDetected, descriptor.ParsingError);

            return new FileDeclaration(
                language, null, locationSpan, string.Empty, footerText, errorList,
                descriptor.FooterSpan.StartOffSet,
                descriptor.FooterSpan.EndOffSet);
        }

        /// <summary>
        /// Children are added in descriptor order, the order in which their text is later joined by
        /// GetFullText; a null list leaves the node without children.
        /// </summary>
        static void WalkTree(
            string code, TreeNode parent, System.Collections.Generic.List<NodeDescriptor> childrenList, bool isParserLogEnabled)
        {
            if (childrenList == null)
                return;

            foreach (NodeDescriptor currentChild in childrenList)
            {
                if (!currentChild.IsContainer())
                {
                    parent.AddChild(ProcessDeclaration(code, currentChild, isParserLogEnabled));
                    continue;
                }

                // The as-cast yields a ContainerNodeDescriptor here because IsContainer already
                // checked the runtime type.
                parent.AddChild(ProcessContainerDeclaration(
                    code, currentChild as ContainerNodeDescriptor, isParserLogEnabled));
            }
        }

        /// <summary>
        /// Containers get separate header and footer text; the text between them comes from the
        /// recursively built children.
        /// </summary>
        static TreeNode ProcessContainerDeclaration(
            string code, ContainerNodeDescriptor descriptor, bool isParserLogEnabled)
        {
            LocationSpan locationSpan = GetLocationSpan(descriptor.LocationSpan);

            string text = GetText(code, descriptor.HeaderSpan);
            string endText = GetText(code, descriptor.FooterSpan);

            if (isParserLogEnabled)
                LogDeclaration.ForContainer(descriptor, text, endText);

            Declaration currentDeclaration = new ContainerDeclaration(
                descriptor.Identifier, descriptor.Type, null, null, null,
                locationSpan, text, endText);

            TreeNode result = new TreeNode(currentDeclaration);

            WalkTree(code, result, descriptor.Children, isParserLogEnabled);

            return result;
        }

        static Declaration ProcessDeclaration(
            string code, NodeDescriptor descriptor, bool isParserLogEnabled)
        {
            LocationSpan locationSpan = GetLocationSpan(descriptor.LocationSpan);
            string text = GetText(code, descriptor.Span);

            if (isParserLogEnabled)
                LogDeclaration.ForNode(descriptor, text);

            return new Declaration(
                descriptor.Identifier, descriptor.Type, null, null, null,
                locationSpan, text);
        }

        /// <summary>
        /// Descriptor lines are one-based and become zero-based, and the end column moves one past
        /// the last character; negative results are clamped to 0. Example: start (1,0) and end
        /// (3,4) become LocationSpan(0,0,2,5). A missing span gives LocationSpan.Default.
        /// </summary>
        static LocationSpan GetLocationSpan(NodeLocationSpan nodeLocationSpan)
        {
            if (nodeLocationSpan == null)
                return LocationSpan.Default;

            int startLine = GetValidPosition(nodeLocationSpan.StartLocation.Line - 1);
            int startColumn = GetValidPosition(nodeLocationSpan.StartLocation.Column);
            int endLine = GetValidPosition(nodeLocationSpan.EndLocation.Line - 1);
            int endColumn = GetValidPosition(nodeLocationSpan.EndLocation.Column + 1);

            return new LocationSpan(startLine, startColumn, endLine, endColumn);
        }

        static int GetValidPosition(int position)
        {
            return System.Math.Max(0, position);
        }

        /// <summary>
        /// Both offsets are inclusive, and an end beyond the code is clamped to its last character.
        /// Example: for code "abcdef", span (2,10) gives end 5, length 4 and "cdef"; span (3,2)
        /// gives length 0 and null, as does a span starting at 0 in empty code.
        /// </summary>
        static string GetText(string code, NodeSpan location)
        {
            int endOffset = location.EndOffSet;

            if (endOffset >= code.Length)
                endOffset = code.Length - 1;

            int textLength = endOffset - location.StartOffSet + 1;

            if (textLength <= 0)
                return null;

            return code.Substring(location.StartOffSet, textLength);
        }

        /// <summary>
        /// Gives null when the parser reported no errors; when it reported errors without details,
        /// the list holds a single Error.Default.
        /// </summary>
        static System.Collections.Generic.List<Error> GetErrorList(
            bool hasParsingErrorsDetected, System.Collections.Generic.List<ParsingError> parsingErrorList)
        {
            if (!hasParsingErrorsDetected)
                return null;

            System.Collections.Generic.List<Error> result = new System.Collections.Generic.List<Error>();

            if (parsingErrorList == null)
            {
                result.Add(Codice.Tree.Error.Default);
                return result;
            }

            foreach (ParsingError currentParsingError in parsingErrorList)
                result.Add(GetError(currentParsingError));

            return result;
        }

        static Error GetError(ParsingError error)
        {
            string descriptionError = string.Format("({0},{1}): {2}",
                error.Location.Line, error.Location.Column, error.Message);

            return new Error(descriptionError); 
        }

        /// <summary>
        /// True when the tree's joined text differs from the source in any character.
        /// </summary>
        static bool IsUnrebuiltFile(string originalCode, TreeNode treeNode)
        {
            mLog.Debug("Checking the rebuilt of the file from the descriptor tree");
            return !originalCode.Equals(treeNode.GetFullText());
        }

        /// <summary>
        /// Each declaration's text is logged on one line, which is why line breaks and tabs are
        /// escaped.
        /// </summary>
        static class LogDeclaration
        {
            internal static void ForFile(FileDescriptor descriptor, string endText)
            {
                mLog.DebugFormat("Processing the file node \"{0}\"",
                    descriptor.Identifier);

                LogDeclarationText(FOOTER_TEXT_HEADER, endText);
            }

            internal static void ForContainer(ContainerNodeDescriptor descriptor, string text, string endText)
            {
                mLog.DebugFormat("Processing the container node \"{0}\" (\"{1}\" type)",
                    descriptor.Identifier, descriptor.Type);

                LogDeclarationText(HEADER_TEXT_HEADER, text);
                LogDeclarationText(FOOTER_TEXT_HEADER, endText);
            }

            internal static void ForNode(NodeDescriptor descriptor, string text)
            {
                mLog.DebugFormat("Processing the terminal node \"{0}\" (\"{1}\" type)",
                    descriptor.Identifier, descriptor.Type);

                LogDeclarationText(TEXT_HEADER, text);
            }

            static void LogDeclarationText(string header, string text)
            {
                // Null text, as from an empty span, is logged without escaping.
                if (text != null)
                    text = GetEscapedDeclarationText(text);

                mLog.DebugFormat(DECLARATION_TEXT_LOG, header, text);
            }

            /// <summary>
            /// Each newline, carriage return and tab becomes a backslash followed by n, r or t, so
            /// a CR LF pair turns into four visible characters.
            /// </summary>
            static string GetEscapedDeclarationText(string text)
            {
                text = text.Replace(EOL_N, ESCAPED_EOL_N);
                text = text.Replace(EOL_R, ESCAPED_EOL_R);
                text = text.Replace(TAB, ESCAPED_TAB);

                return text;
            }
        }

        const string ESCAPED_EOL_N = "\\n";
        const string ESCAPED_EOL_R = "\\r";
        const string ESCAPED_TAB = "\\t";
        const string EOL_N = "\n";
        const string EOL_R = "\r";
        const string TAB = "\t";
        const string DECLARATION_TEXT_LOG = "{0} of the declaration: \"{1}\"";
        const string FOOTER_TEXT_HEADER = "FooterText";
        const string HEADER_TEXT_HEADER = "HeaderText";
        const string TEXT_HEADER = "Text";

        /// <summary>
        /// Shared by the builder and by LogDeclaration.
        /// </summary>
        static ILog mLog = LogManager.GetLogger("ExternalParser");
    }
}
