/*
 * Root descriptor of a parsed file: a container with no header span, plus whether the parser found
 * errors and their details. The second constructor only stores raw tree, error and separator
 * strings and leaves the node fields unset.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    public class FileDescriptor : ContainerNodeDescriptor
    {
        /// <summary>
        /// Null header span, so the file's text comes only from its children and footer.
        /// </summary>
        public FileDescriptor (string type, string identifier, NodeLocationSpan locationSpan, NodeSpan footerSpan, bool hasParsingErrorsDetected, List<NodeDescriptor> children, List<ParsingError> parsingError) :	base (type, identifier, locationSpan, null, footerSpan, children)
        {
            HasParsingErrorsDetected = hasParsingErrorsDetected;
            ParsingError = parsingError;
        }

        public bool HasParsingErrorsDetected;
        public List<ParsingError> ParsingError;

        public string TreeDescriptor { get; private set; }
        public string Errors { get; private set; }
        public string BeginSeparator { get; private set; }

        public FileDescriptor(string treeDescriptor, string errors, string beginSeparator)
        {
            TreeDescriptor = treeDescriptor;
            Errors = errors;
            BeginSeparator = beginSeparator;
        }
    }
}
