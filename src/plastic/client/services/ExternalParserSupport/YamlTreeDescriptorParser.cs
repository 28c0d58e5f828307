/*
 * Turns an external parser's YAML descriptor into a FileDescriptor tree. Get returns one lazily
 * created shared instance that holds a cache of YAML key nodes, one for each Key value.
 * ParseDescriptor loads the text, takes the first document and walks it recursively. The root
 * becomes a FileDescriptor; each child mapping becomes a ContainerNodeDescriptor when it has
 * headerSpan and a NodeDescriptor otherwise, and containers repeat this for their own children. A
 * missing required key, a wrong node kind or a bad number becomes ExternalParserException, but
 * YAML syntax errors escape as the library's own exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;

using YamlDotNet.RepresentationModel;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class YamlTreeDescriptorParser
    {
        public static YamlTreeDescriptorParser Get()
        {
            // The lock makes concurrent first calls create a single instance; after construction
            // the instance only reads its key cache.
            lock(mLock)
            {
                if (mInstance == null)
                    mInstance = new YamlTreeDescriptorParser();

                return mInstance;
            }
        }

        public FileDescriptor ParseDescriptor(string descriptor)
        {
            YamlStream yaml = new YamlStream();

            using (TextReader reader = new StringReader(descriptor))
            {
                // Load is outside the try block, so malformed YAML is not turned into
                // ExternalParserException.
                yaml.Load(reader);
            }

            try
            {
                // Any later documents are ignored; an empty stream makes this index throw, and
                // that is caught below.
                return GetFileDescriptor(yaml.Documents[0]);
            }
            catch (Exception ex)
            {
                mLog.DebugFormat("Error parsing the descriptor file: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);

                // Only the generic message reaches the caller; the details go to the debug log.
                throw new ExternalParserException(INVALID_DESCRIPTOR_ERROR);
            }
        }

        /// <summary>
        /// Each member maps to one cached key node, built in InitNodeKeyCache.
        /// </summary>
        enum Key
        {
            Children,
            End,
            FooterSpan,
            HeaderSpan,
            Location,
            LocationSpan,
            Message,
            Name,
            ParsingErrorsDetected,
            ParsingError,
            Span,
            Start,
            Type
        }

        FileDescriptor GetFileDescriptor(YamlDocument document)
        {
            // A root that is not a mapping throws InvalidCastException, which ParseDescriptor
            // converts.
            YamlMappingNode mappingNode = (YamlMappingNode)document.RootNode;

            // type, name, footerSpan and parsingErrorsDetected are required; the indexer throws
            // when one is absent. The three entries after them are optional and become null.
            YamlNode typeNode = mappingNode.Children[GetKey(Key.Type)];
            YamlNode nameNode = mappingNode.Children[GetKey(Key.Name)];
            YamlNode footerSpanNode = mappingNode.Children[GetKey(Key.FooterSpan)];
            YamlNode parsingErrorsDetectedNode = mappingNode.Children[GetKey(Key.ParsingErrorsDetected)];

            YamlNode locationSpanNode = mappingNode.Children.ContainsKey(GetKey(Key.LocationSpan)) ? mappingNode.Children[GetKey(Key.LocationSpan)] : null;
            YamlNode childrenNode = mappingNode.Children.ContainsKey(GetKey(Key.Children)) ? mappingNode.Children[GetKey(Key.Children)] : null;
            YamlNode parsingErrorNode = mappingNode.Children.ContainsKey(GetKey(Key.ParsingError)) ? mappingNode.Children[GetKey(Key.ParsingError)] : null;

            // An "as" cast gives null for the wrong node kind. The location and list helpers
            // accept null, but GetNodeSpan reads the node's children, so a footerSpan that is not
            // a sequence throws.
            return new FileDescriptor(
                GetStr(typeNode),
                GetStr(nameNode),
                GetNodeLocationSpan(locationSpanNode as YamlMappingNode),
                GetNodeSpan(footerSpanNode as YamlSequenceNode),
                GetBool(parsingErrorsDetectedNode),
                GetChildrenList(childrenNode as YamlSequenceNode),
                GetParsingErrorList(parsingErrorNode as YamlSequenceNode));
        }

        ContainerNodeDescriptor GetContainerNodeDescriptor(YamlMappingNode node)
        {
            YamlNode typeNode = node.Children[GetKey(Key.Type)];
            YamlNode nameNode = node.Children[GetKey(Key.Name)];
            // Containers also require headerSpan and footerSpan, and they carry no parsing errors.
            YamlNode headerSpanNode = node.Children[GetKey(Key.HeaderSpan)];
            YamlNode footerSpanNode = node.Children[GetKey(Key.FooterSpan)];

            YamlNode locationSpanNode = node.Children.ContainsKey(GetKey(Key.LocationSpan)) ? node.Children[GetKey(Key.LocationSpan)] : null;
            YamlNode childrenNode = node.Children.ContainsKey(GetKey(Key.Children)) ? node.Children[GetKey(Key.Children)] : null;

            return new ContainerNodeDescriptor(
                GetStr(typeNode),
                GetStr(nameNode),
                GetNodeLocationSpan(locationSpanNode as YamlMappingNode),
                GetNodeSpan(headerSpanNode as YamlSequenceNode),
                GetNodeSpan(footerSpanNode as YamlSequenceNode),
                GetChildrenList(childrenNode as YamlSequenceNode));
        }

        NodeDescriptor GetNodeDescriptor(YamlMappingNode node)
        {
            YamlNode typeNode = node.Children[GetKey(Key.Type)];
            YamlNode nameNode = node.Children[GetKey(Key.Name)];
            // Leaf nodes require a span instead of header and footer spans.
            YamlNode spanNode = node.Children[GetKey(Key.Span)];

            YamlNode locationSpanNode = node.Children.ContainsKey(GetKey(Key.LocationSpan)) ? node.Children[GetKey(Key.LocationSpan)] : null;

            return new NodeDescriptor(
                GetStr(typeNode),
                GetStr(nameNode),
                GetNodeLocationSpan(locationSpanNode as YamlMappingNode),
                GetNodeSpan(spanNode as YamlSequenceNode));
        }

        static bool GetBool(YamlNode node)
        {
            // Convert.ToBoolean accepts "true" or "false" in any case; other text throws
            // FormatException.
            return Convert.ToBoolean(GetStr(node));
        }

        static int GetInt(YamlNode node)
        {
            return Convert.ToInt32(GetStr(node));
        }

        static string GetStr(YamlNode node)
        {
            // This relies on a scalar node's ToString giving its text value.
            return node.ToString();
        }

        static NodeSpan GetNodeSpan(YamlSequenceNode node)
        {
            // A sequence with fewer than two items gives a null span, and any extra items are
            // ignored; for example [10, 25] becomes NodeSpan(10, 25).
            if (node.Children.Count < 2)
                return null;

            YamlNode start = node.Children[0];
            YamlNode end = node.Children[1];

            return new NodeSpan(GetInt(start), GetInt(end));
        }

        static Location GetLocation(YamlSequenceNode node)
        {
            // Uses the first two items in the same way as GetNodeSpan; a shorter sequence gives
            // null.
            if (node.Children.Count < 2)
                return null;

            YamlNode start = node.Children[0];
            YamlNode end = node.Children[1];

            return new Location(GetInt(start), GetInt(end));
        }

        NodeLocationSpan GetNodeLocationSpan(YamlMappingNode node)
        {
            // A missing locationSpan gives null, but when it is present both start and end are
            // required.
            if (node == null)
                return null;

            YamlNode startNode = node.Children[GetKey(Key.Start)];
            YamlNode endNode = node.Children[GetKey(Key.End)];

            return new NodeLocationSpan(
                GetLocation(startNode as YamlSequenceNode),
                GetLocation(endNode as YamlSequenceNode));
        }

        List<NodeDescriptor> GetChildrenList(YamlSequenceNode node)
        {
            // An absent children key gives null, while a key with an empty sequence gives an empty
            // list, so callers can tell the two apart.
            if (node == null)
                return null;

            List<NodeDescriptor> children = new List<NodeDescriptor>();

            foreach (YamlNode child in node)
            {
                // Each child must be a mapping; anything else throws, and ParseDescriptor converts
                // that.
                YamlMappingNode mappingNode = (YamlMappingNode)child;

                NodeDescriptor descriptor =
                    IsContainerNode(mappingNode) ? GetContainerNodeDescriptor(mappingNode) : GetNodeDescriptor(mappingNode);

                children.Add(descriptor);
            }

            return children;
        }

        bool IsContainerNode(YamlMappingNode node)
        {
            // The presence of headerSpan alone decides whether a child is a container, even when
            // it has no children.
            return node.Children.ContainsKey(GetKey(Key.HeaderSpan));
        }

        List<ParsingError> GetParsingErrorList(YamlSequenceNode node)
        {
            // As with children, null means there was no parsingError key.
            if (node == null)
                return null;

            List<ParsingError> errors = new List<ParsingError>();

            foreach (YamlNode child in node)
            {
                YamlMappingNode mappingNode = (YamlMappingNode)child;
                errors.Add(GetParsingError(mappingNode));
            }

            return errors;
        }

        ParsingError GetParsingError(YamlMappingNode node)
        {
            YamlNode locationNode = node.Children[GetKey(Key.Location)];
            YamlNode messageNode = node.Children[GetKey(Key.Message)];

            return new ParsingError(
                GetLocation(locationNode as YamlSequenceNode),
                GetStr(messageNode));
        }

        YamlScalarNode GetKey(Key key)
        {
            // Lookups in YAML mappings use these cached nodes as keys, so matching depends on
            // scalar nodes comparing by their text.
            return mNodeKeyCache[key];
        }

        void InitNodeKeyCache()
        {
            // The key text is case-sensitive: "footerSpan" will not match "FooterSpan" in a
            // descriptor.
            mNodeKeyCache.Add(Key.Children, GetNodeKey("children"));
            mNodeKeyCache.Add(Key.End, GetNodeKey("end"));
            mNodeKeyCache.Add(Key.FooterSpan, GetNodeKey("footerSpan"));
            mNodeKeyCache.Add(Key.HeaderSpan, GetNodeKey("headerSpan"));
            mNodeKeyCache.Add(Key.Location, GetNodeKey("location"));
            mNodeKeyCache.Add(Key.LocationSpan, GetNodeKey("locationSpan"));
            mNodeKeyCache.Add(Key.Message, GetNodeKey("message"));
            mNodeKeyCache.Add(Key.Name, GetNodeKey("name"));
            mNodeKeyCache.Add(Key.ParsingErrorsDetected, GetNodeKey("parsingErrorsDetected"));
            mNodeKeyCache.Add(Key.ParsingError, GetNodeKey("parsingError"));
            mNodeKeyCache.Add(Key.Span, GetNodeKey("span"));
            mNodeKeyCache.Add(Key.Start, GetNodeKey("start"));
            mNodeKeyCache.Add(Key.Type, GetNodeKey("type"));
        }

        static YamlScalarNode GetNodeKey(string keyStr)
        {
            return new YamlScalarNode(keyStr);
        }

        readonly Dictionary<Key, YamlScalarNode> mNodeKeyCache;

        /// <summary>
        /// The constructor is private, so Get is the only way to obtain an instance, and the cache
        /// is complete before Get returns it.
        /// </summary>
        YamlTreeDescriptorParser()
        {
            mNodeKeyCache = new Dictionary<Key, YamlScalarNode>();
            InitNodeKeyCache();
        }

        static readonly object mLock = new object();
        static YamlTreeDescriptorParser mInstance;

        static ILog mLog = LogManager.GetLogger("ExternalParser");

        const string INVALID_DESCRIPTOR_ERROR = "Invalid descriptor.";
    }
}
