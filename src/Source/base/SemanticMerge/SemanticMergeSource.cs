/*
 * Loads the base, source and destination versions of one or more files into syntax trees through
 * an IParser, and holds them with the merge result tree as the shared state of a merge. The list
 * constructor parses each contributor via GetTree. A single item's trees become the roots
 * directly, while several items are hung under one multi-file root per side, each child tagged
 * with its position. Initialize then resets the conflict, manual-change and manual-match state for
 * the new trees and builds the error container from them. GetResultTree reparses merged text with
 * the same parser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Codice.Client.Common;
using Codice.Tree;
using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class SemanticMergeSource
    {
        public class ItemContributors
        {
            public SemanticMergeFileInfo Base;
            public SemanticMergeFileInfo Src;
            public SemanticMergeFileInfo Dst;
        }

        public class FileTrees
        {
            public TreeNode Base;
            public TreeNode Src;
            public TreeNode Dst;
            public TreeNode Result;
        }

        public FileTrees Trees { get { return mTrees; } }
        /// <summary>
        /// These properties read and write through the shared FileTrees instance, so Trees and the
        /// individual properties see the same nodes.
        /// </summary>
        public TreeNode BaseTree { get { return Trees.Base; } set { Trees.Base = value; } }
        public TreeNode SrcTree { get { return Trees.Src; } set { Trees.Src = value; } }
        public TreeNode DstTree { get { return Trees.Dst; } set { Trees.Dst = value; } }
        public TreeNode ResultTree { get { return Trees.Result; } set { Trees.Result = value; } }

        public List<Conflict> PreviousSolvedConflicts { get; protected set; }
        public List<Difference> ManualChanges { get; protected set; }
        public ManualMatches SrcManualMatches { get; protected set; }
        public ManualMatches DstManualMatches { get; protected set; }

        /// <summary>
        /// Relies on Initialize having created ErrorContainer.
        /// </summary>
        public bool HasErrors { get { return ErrorContainer.GetTotalItems() != 0;} }
        public ParsingErrorsContainer ErrorContainer { get; set; }

        protected SemanticMergeSource()
        {
        }

        /// <summary>
        /// With only a parser, no trees exist yet; Initialize must be called before the tree and
        /// error members are used.
        /// </summary>
        public SemanticMergeSource (IParser parser)
        {
            mParser = parser;
        }

        public SemanticMergeSource(
            List<ItemContributors> items, IParser parser)
        {
            mParser = parser;
            InitializeTrees(items);
        }

        public TreeNode GetResultTree(string resultCode,
            Encoding resultEncoding)
        {
            // Non-external parsers take only the text, while external parsers also receive the
            // encoding.
            if (!BaseExternalParser.IsExternalParser(mParser))
                return mParser.Parse(resultCode);

            return ((IExternalParser)mParser).Parse(
                resultCode, resultEncoding);
        }

        /// <summary>
        /// Recursively stamps the file name and identifier on this node and on every descendant.
        /// </summary>
        private void SetFile(TreeNode tree,
            string fileName, string fileIdentifier)
        {
            tree.Declaration.FileName = fileName;
            tree.Declaration.FileIdentifier = fileIdentifier;

            if (!tree.HasChildren)
                return;

            foreach (TreeNode treeChild in tree.Children)
                SetFile(treeChild, fileName, fileIdentifier);
        }

        public TreeNode GetTree(SemanticMergeFileInfo contributor)
        {
            try
            {
                if (mParser == null)
                    return null;

                // Reading happens inside the try block, so a file that cannot be read is logged
                // and yields null, just like a parse failure.
                string code = ReadFile(contributor.FileName, contributor.Encoding);

                if (!BaseExternalParser.IsExternalParser(mParser))
                    return mParser.Parse(code);

                // An explicit descriptor file, when one is given, is read directly; otherwise the
                // external parser derives the descriptor from the source file.
                bool buildDescriptorFromFile = !string.IsNullOrEmpty(contributor.DescriptorFile);

                IExternalParser externalParser = (IExternalParser)mParser;
                FileDescriptor descriptor = buildDescriptorFromFile ?
                    externalParser.ReadDescriptorFromFile(
                       contributor.DescriptorFile) :
                    externalParser.ObtainDescriptorFromFile(
                       contributor.FileName, contributor.Encoding);

                return externalParser.Parse(code, descriptor);
            }
            catch (Exception ex)
            {
                // Any exception ends here, including one caused by a null contributor, which the
                // log call tolerates. Callers treat a null tree as failure.
                mLog.ErrorFormat(
                    "Error getting the tree for file '{0}': {1}",
                    contributor != null ? contributor.FileName : null, ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return null;
            }
        }

        void InitializeTrees(List<ItemContributors> itemsContributors)
        {
            // A single item needs no multi-file wrapper. With zero items, the multi-file branch
            // runs and produces empty roots.
            if (itemsContributors.Count == 1)
            {
                Initialize(
                    GetTree(itemsContributors[0].Base),
                    GetTree(itemsContributors[0].Src),
                    GetTree(itemsContributors[0].Dst));

                return;
            }

            TreeNode baseMultiFileTree = new TreeNode(new MultiFileDeclaration());
            TreeNode srcMultiFileTree = new TreeNode(new MultiFileDeclaration());
            TreeNode dstMultiFileTree = new TreeNode(new MultiFileDeclaration());

            // The id advances for every item even when a side is skipped, so the same file keeps
            // the same identifier in base, source and destination. For example, with three items
            // and a null Src in item 1, the source root holds file0 and file2.
            int id = 0;

            foreach (ItemContributors itemContributor in itemsContributors)
            {
                AddContributorFileTree(baseMultiFileTree, itemContributor.Base, id);
                AddContributorFileTree(srcMultiFileTree, itemContributor.Src, id);
                AddContributorFileTree(dstMultiFileTree, itemContributor.Dst, id);
                id++;
            }

            Initialize(
                baseMultiFileTree,
                srcMultiFileTree,
                dstMultiFileTree);
        }

        void AddContributorFileTree(
            TreeNode multiFileTree, SemanticMergeFileInfo contributor, int id)
        {
            if (contributor == null)
                return;

            TreeNode tree = GetTree(contributor);
            if (tree == null)
                return;

            // The identifier replaces the root's own, and SetFile copies it together with the
            // symbolic name to every node of that file.
            tree.Declaration.Identifier = "file" + id.ToString();
            SetFile(tree, contributor.SymbolicName, tree.Declaration.Identifier);

            ((FileDeclaration)tree.Declaration).FileInfo = contributor;
            multiFileTree.AddChild(tree);
        }

        public void Initialize(
            TreeNode baseTree, TreeNode srcTree, TreeNode dstTree)
        {
            BaseTree = baseTree;
            SrcTree = srcTree;
            DstTree = dstTree;

            // Fresh collections replace any left from an earlier call, and the manual matches and
            // error container bind to the trees just assigned, so the trees must be set first.
            PreviousSolvedConflicts = new List<Conflict>();
            ManualChanges = new List<Difference>();
            SrcManualMatches = new ManualMatches(SrcTree);
            DstManualMatches = new ManualMatches(DstTree);
            ErrorContainer = new ParsingErrorsContainer(BaseTree, SrcTree, DstTree);
        }

        public static string ReadFile(string filePath, System.Text.Encoding fileEncoding)
        {
            // A null encoding falls back to the default encoding.
            if (fileEncoding == null)
                fileEncoding = EncodingManager.DefaultEncoding;

            StreamReader tr = new StreamReader(filePath, fileEncoding);

            string result = tr.ReadToEnd();

            tr.Close();

            return result;
        }

        private FileTrees mTrees = new FileTrees();

        protected IParser mParser;
        private static readonly ILog mLog = LogManager.GetLogger("SemanticMergeSource");
    }
}
