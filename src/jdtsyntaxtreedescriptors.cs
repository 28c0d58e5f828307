/*
 * Turns the Java parser's line-based tree description into typed descriptor objects and exposes
 * them through a forward-only cursor. Each line is split on " | ", and the number of fields
 * chooses the descriptor class. The base constructor parses the first five fields, and each
 * subclass constructor then parses the fields after them. Container lines carry a child count,
 * which JDTSyntaxTreeBuilder uses to rebuild the hierarchy from the flat preorder list.
 */
using System;
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    internal class NodeTextDescriptors
    {
        public NodeTextDescriptor Current
        {
            // Throws while the position is -1 or past the end, so Reset must come before the first
            // read.
            get { return mNodeDescriptors[mCurrentPosition]; }
        }

        public NodeTextDescriptors(string treeDescription)
        {
            // Empty lines, including the one after a trailing newline, are dropped, so they never
            // become descriptors.
            string [] treeNodesDescriptions = treeDescription.Split(
                new char [] { '\n' }, 
                StringSplitOptions.RemoveEmptyEntries);

            mNodeDescriptors = new List<NodeTextDescriptor>();

            foreach (string txt in treeNodesDescriptions)
                mNodeDescriptors.Add(ParseDescriptor(txt));
        }

        NodeTextDescriptor ParseDescriptor(string textDescriptor)
        {
            // Trimming keeps surrounding whitespace or a trailing '\r' out of the first and last
            // fields. The count then chooses the class: 5 is a plain leaf, 6 a field, 7 a method
            // or container, and 8 a file container; any other count throws.
            string [] fields = textDescriptor.Trim().Split(
                new string [] {" | "},
                StringSplitOptions.None);

            if (fields.Length == 5)
                return new NodeTextDescriptor(fields);

            if (fields.Length == 6)
                return new FieldNodeTextDescriptor(fields);

            if (fields.Length == 7)
            {
                // "method" is the only 7-field leaf. Any other 7-field line becomes a container,
                // and its type name must then be file, interface or class.
                if (fields[0] == "method")
                    return new MethodNodeTextDescriptor(fields);

                return new ContainerNodeTextDescriptor(fields);
            }

            if (fields.Length == 8)
                return new FileContainerTextNodeDescriptor(fields);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns false once the cursor passes the last descriptor. The position still advances,
        /// so reading Current then throws.
        /// </summary>
        public bool MoveNext()
        {
            mCurrentPosition++;
            return !IsEnd();
        }

        public void Reset()
        {
            mCurrentPosition = 0;
        }

        public bool IsEnd()
        {
            return mCurrentPosition >= mNodeDescriptors.Count;
        }

        int mCurrentPosition = -1;        

        IList<NodeTextDescriptor> mNodeDescriptors;
    }

    internal class NodeTextDescriptor
    {
        public JavaNodeTypes NodeType;
        public string Identifier;
        public List<string> Modifiers;
        public NodeLocationSpan LocationSpan;
        public NodeSpan Location;

        /// <summary>
        /// The fields are, in order: type name, identifier, modifiers, line and column span, and
        /// offset span. The virtual GetNodeType call runs the subclass override when a container is
        /// being built, so container type names are accepted here.
        /// </summary>
        public NodeTextDescriptor(string [] fields)
        {
            NodeType = GetNodeType(fields[0]);
            Identifier = fields[1];
            Modifiers = GetModifiers(fields[2]);
            LocationSpan = GetNodeLocationSpan(fields[3]);
            Location = GetNodeLocation(fields[4]);
        }
        public bool IsContainer ()
        {
            return this is ContainerNodeTextDescriptor;
        }

        protected virtual JavaNodeTypes GetNodeType (string strType)
        {
            switch (strType)
            {
                case "package": return JavaNodeTypes.Package;
                case "import": return JavaNodeTypes.Import;
                case "field": return JavaNodeTypes.Field;
                case "method": return JavaNodeTypes.Method;
                case "enum": return JavaNodeTypes.Enum;
            }

            throw new Exception("JavaDescriptor - Unsupported java node type");
        }

        /// <summary>
        /// "[public,static]" gives ["public","static"] and "[]" gives an empty list. Spaces are
        /// kept, so "[public, static]" gives " static".
        /// </summary>
        List<string> GetModifiers (string modifiersDescription)
        {
            char[] delimiters = new char[] {'[', ',', ']' };
            string [] modifiers = modifiersDescription.Split (
                delimiters, StringSplitOptions.RemoveEmptyEntries);

            return new List<string>(modifiers);
        }

        /// <summary>
        /// "[12,40]" gives a NodeSpan of 12 and 40. Anything other than exactly two parts throws
        /// NotSupportedException, and parts that are not numbers make int.Parse throw.
        /// </summary>
        protected NodeSpan GetNodeLocation(string locationDescription)
        {
            char [] delimiters = new char [] { '[', ',', ']' };
            string [] results = locationDescription.Split(
                delimiters,
                StringSplitOptions.RemoveEmptyEntries);

            if (results.Length != 2)
                throw new NotSupportedException();

            return new NodeSpan(int.Parse(results[0]), int.Parse(results[1]));
        }

        NodeLocationSpan GetNodeLocationSpan(string locationSpanDescription)
        {
            char [] delimiters = new char [] { '[', ':', ',', ']' };
            string [] results = locationSpanDescription.Split(
                delimiters,
                StringSplitOptions.RemoveEmptyEntries);

            if (results.Length != 4)
                throw new NotSupportedException();

            return new NodeLocationSpan(
                new Location(int.Parse(results [0]), int.Parse(results [1])),
                new Location(int.Parse(results [2]), int.Parse(results [3])));
        }
    }

    internal class MethodNodeTextDescriptor : NodeTextDescriptor
    {
        public string ReturnType;
        public List<FormalParameter> Parameters;

        public MethodNodeTextDescriptor(string [] fields) : base(fields)
        {
            ReturnType = GetReturnType(fields [5]);
            Parameters = GetParameters(fields [6]);
        }

        string GetReturnType(string returnTypeDescription)
        {
            // "[null]" means there is no return type; any other value, such as "[int]", loses its
            // first and last characters and becomes "int".
            if (returnTypeDescription == "[null]")
                return null;

            return returnTypeDescription.Substring(1, returnTypeDescription.Length - 2);
        }

        List<FormalParameter> GetParameters(string parametersDescription)
        {
            List<FormalParameter> parameters = new List<FormalParameter>();

            // cut carets
            parametersDescription = parametersDescription.Substring(
                1,
                parametersDescription.Length - 2);

            // An input of "[]" is empty at this point and gives no parameters.
            if (parametersDescription == string.Empty)
                return parameters;

            char [] delimiterParameters = new char [] { ';' };
            char [] delimiterTypeName = new char [] { ':' };

            string [] parametersInfo = parametersDescription.Split(
                delimiterParameters,
                StringSplitOptions.RemoveEmptyEntries);

            // "[int:x;String:y]" gives two pieces. Each piece is split on ':', and its second part
            // is passed as the constructor's first argument.
            foreach (string parameterInfo in parametersInfo)
            {
                string [] parameter = parameterInfo.Split(
                    delimiterTypeName,
                    StringSplitOptions.RemoveEmptyEntries);

                parameters.Add(new FormalParameter(parameter [1], parameter [0]));
            }

            return parameters;
        }
    }

    internal class FieldNodeTextDescriptor : NodeTextDescriptor
    {
        public string Type;

        public FieldNodeTextDescriptor (string [] fields) : base(fields)
        {
            string typeCaret = fields [5];

            // Removes the first and last characters, so "[String]" gives "String".
            Type = typeCaret.Substring(1, typeCaret.Length - 2);
        }
    }

    internal class ContainerNodeTextDescriptor : NodeTextDescriptor
    {
        public NodeSpan EndLocation;
        public int ChildrenCount;

        public ContainerNodeTextDescriptor(string [] fields) : base(fields)
        {
            // The sixth field is the end offset span and the seventh is the number of child lines
            // that follow in preorder.
            EndLocation = GetNodeLocation(fields [5]);
            ChildrenCount = int.Parse(fields [6]);
        }

        protected override JavaNodeTypes GetNodeType(string strType)
        {
            switch (strType)
            {
                case "file": return JavaNodeTypes.File;
                case "interface": return JavaNodeTypes.Interface;
                case "class": return JavaNodeTypes.Class;
            }

            throw new Exception("JavaDescriptor - Unsupported java node type");
        }
    }

    internal class FileContainerTextNodeDescriptor : ContainerNodeTextDescriptor
    {
        public bool HasErrors;

        public FileContainerTextNodeDescriptor(string [] fields) : base(fields)
        {
            // bool.Parse ignores case, so "True" and "false" are both accepted; any other text
            // throws.
            HasErrors = bool.Parse(fields [7]);
        }
    }
}
