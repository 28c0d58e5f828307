/*
 * Descriptor nodes from the external parser: a NodeDescriptor is a leaf whose text is given by
 * Span, while a ContainerNodeDescriptor has header and footer spans around its Children and leaves
 * Span null. IsContainer tests the runtime type, so a FileDescriptor counts as a container too.
 * Public fields and parameterless constructors let them be filled field by field.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    public class NodeDescriptor
    {
        public NodeDescriptor()
        {
        }

        public NodeDescriptor (string type, string identifier, NodeLocationSpan locationSpan, NodeSpan span)
        {
            Type = type;
            Identifier = identifier;
            LocationSpan = locationSpan;
            Span = span;
        }

        public bool IsContainer()
        {
            return this is ContainerNodeDescriptor;
        }

        public string Type;
        public string Identifier;
        public NodeLocationSpan LocationSpan;
        public NodeSpan Span;
    }

    public class ContainerNodeDescriptor : NodeDescriptor
    {
        public ContainerNodeDescriptor()
        {
        }

        public ContainerNodeDescriptor (string type, string identifier, NodeLocationSpan locationSpan, NodeSpan headerSpan, NodeSpan footerSpan, List<NodeDescriptor> children) : base (type, identifier, locationSpan, null)
        {
            HeaderSpan = headerSpan;
            FooterSpan = footerSpan;
            Children = children;
        }

        public NodeSpan HeaderSpan;
        public NodeSpan FooterSpan;
        public List<NodeDescriptor> Children;
    }
}
