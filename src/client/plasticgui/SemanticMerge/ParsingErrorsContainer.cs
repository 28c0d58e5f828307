/*
 * Summarizes the parsing problems of each contributor tree in a merge or diff as a
 * ContributorParsingErrors holding two flags and a list of messages. The constructor classifies
 * each tree through a fixed precedence: missing tree, failed structure rebuild, text with no child
 * nodes, and only then the parser's own Error list. Query methods read only these stored results
 * and never look at the trees again. A tree whose root declaration is a MultiFileDeclaration is
 * judged by its children, so one bad child marks the whole contributor.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class ParsingErrorsContainer
    {
        /// <summary>
        /// Null when the two-tree constructor is used; GetTotalItems, HasUnparsedFiles and
        /// HasUnrebuiltFiles all skip a null contributor.
        /// </summary>
        public ContributorParsingErrors BaseErrors { get; private set; }
        public ContributorParsingErrors SrcErrors { get; private set; }
        public ContributorParsingErrors DstErrors { get; private set; }

        /// <summary>
        /// When one of these three cases applies, its message is the only entry in the
        /// contributor's list, and the parser's own error messages are not collected.
        /// </summary>
        const string UNPARSED_FILE = "Unparsed file";
        const string UNREBUILT_FILE = "Errors during structure recognition";
        const string FILE_WITHOUT_CHILDREN = "The tree file could not be built. Most likely the code is inside of an if clause.";

        public ParsingErrorsContainer(
            TreeNode baseTree,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            BaseErrors = GetContributorParsingErrors(baseTree);
            SrcErrors = GetContributorParsingErrors(srcTree);
            DstErrors = GetContributorParsingErrors(dstTree);
        }

        /// <summary>
        /// Used for a two-way diff; BaseErrors keeps its default null.
        /// </summary>
        public ParsingErrorsContainer(
            TreeNode srcTree,
            TreeNode dstTree)
        {
            SrcErrors = GetContributorParsingErrors(srcTree);
            DstErrors = GetContributorParsingErrors(dstTree);
        }

        /// <summary>
        /// Adds up the list lengths. For example, a null base, an unparsed source (one message) and
        /// a destination with three parser errors give 0 + 1 + 3 = 4.
        /// </summary>
        public int GetTotalItems()
        {
            int totalItems = 0;

            totalItems += GetErrorsCount(BaseErrors);
            totalItems += GetErrorsCount(SrcErrors);
            totalItems += GetErrorsCount(DstErrors);

            return totalItems;
        }

        /// <summary>
        /// The order in which the sides are checked does not change the result; a null contributor
        /// is skipped rather than counted.
        /// </summary>
        public bool HasUnparsedFiles()
        {
            if (SrcErrors != null && SrcErrors.IsUnparsedFile)
                return true;
            if (DstErrors != null && DstErrors.IsUnparsedFile)
                return true;
            if (BaseErrors != null && BaseErrors.IsUnparsedFile)
                return true;
            return false;
        }

        public bool HasUnrebuiltFiles()
        {
            if (SrcErrors != null && SrcErrors.IsUnrebuiltFile)
                return true;
            if (DstErrors != null && DstErrors.IsUnrebuiltFile)
                return true;
            if (BaseErrors != null && BaseErrors.IsUnrebuiltFile)
                return true;
            return false;
        }

        /// <summary>
        /// The flags and the message list come from the same IsUnparsed and IsUnrebuilt checks, so
        /// a flagged contributor also carries the matching single message.
        /// </summary>
        static ContributorParsingErrors GetContributorParsingErrors(TreeNode node)
        {
            return new ContributorParsingErrors(
                IsUnparsed(node),
                IsUnrebuilt(node),
                GetParsingErrors(node));
        }

        /// <summary>
        /// Returns the first message case that applies, so a file that is both unparsed and
        /// unrebuilt reports only the unparsed message.
        /// </summary>
        static List<string> GetParsingErrors(TreeNode node)
        {
            List<string> parsingErrors = new List<string>();

            // A null node counts as unparsed here, so a missing tree gets the single unparsed
            // message and never reaches the FileDeclaration casts below.
            if (IsUnparsed(node))
            {
                parsingErrors.Add(UNPARSED_FILE);
                return parsingErrors;
            }

            if (IsUnrebuilt(node))
            {
                parsingErrors.Add(UNREBUILT_FILE);
                return parsingErrors;
            }

            // Reached only when the tree was parsed and rebuilt. A declaration with text but a
            // null Children list means no structure was produced.
            if (IsFileWithoutChildren(node))
            {
                parsingErrors.Add(FILE_WITHOUT_CHILDREN);
                return parsingErrors;
            }

            // A null list is passed on to ContributorParsingErrors.Errors, and GetErrorsCount
            // counts it as zero.
            List<Error> errors = GetErrors(node);
            if (errors == null)
                return null;

            foreach (Error error in errors)
                parsingErrors.Add(error.Message);

            return parsingErrors;
        }

        static List<Error> GetErrors(TreeNode node)
        {
            if (node == null)
                return null;

            if (IsMultiFile(node))
                return GetErrorsForMultiFile(node);

            return GetErrorsForFile(node);
        }

        /// <summary>
        /// Concatenates the FileDeclaration errors of every non-null child. Children whose Errors
        /// list is null add nothing, so the result is never null, only possibly empty.
        /// </summary>
        static List<Error> GetErrorsForMultiFile(TreeNode node)
        {
            List<Error> errors = new List<Error>();

            foreach (TreeNode child in node.Children)
            {
                if (child == null)
                    continue;

                List<Error> childErrors = GetErrorsForFile(child);
                if (childErrors == null)
                    continue;

                errors.AddRange(childErrors);
            }

            return errors;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the node's declaration is not a FileDeclaration.
        /// </summary>
        static List<Error> GetErrorsForFile(TreeNode node)
        {
            return ((FileDeclaration)node.Declaration).Errors;
        }

        static int GetErrorsCount(ContributorParsingErrors contributorErrors)
        {
            if (contributorErrors == null)
                return 0;
            if (contributorErrors.Errors == null)
                return 0;

            return contributorErrors.Errors.Count;
        }

        /// <summary>
        /// A null tree counts as unparsed. A multi-file node counts as unparsed as soon as any of
        /// its child slots is null.
        /// </summary>
        static bool IsUnparsed(TreeNode node)
        {
            if (node == null)
                return true;

            if (IsMultiFile(node))
                return IsUnparsedForMultiFile(node);

            return IsUnparsedForFile(node);
        }

        /// <summary>
        /// IsUnparsed calls this only with a non-null node, so a single file yields false here. The
        /// check matters only for null children of a multi-file node.
        /// </summary>
        static bool IsUnparsedForFile(TreeNode node)
        {
            return node == null;
        }

        static bool IsUnparsedForMultiFile(TreeNode node)
        {
            foreach (TreeNode child in node.Children)
            {
                if (IsUnparsedForFile(child))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for null so that a missing tree is flagged only as unparsed, not as
        /// unrebuilt too.
        /// </summary>
        static bool IsUnrebuilt(TreeNode node)
        {
            if (node == null)
                return false;

            if (IsMultiFile(node))
                return IsUnrebuiltForMultiFile(node);

            return IsUnrebuiltForFile(node);
        }

        static bool IsUnrebuiltForMultiFile(TreeNode node)
        {
            foreach (TreeNode child in node.Children)
            {
                if (child == null)
                    continue;

                if (IsUnrebuiltForFile(child))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the rebuild flag that the FileDeclaration itself carries.
        /// </summary>
        static bool IsUnrebuiltForFile(TreeNode node)
        {
            return ((FileDeclaration)node.Declaration).IsUnrebuiltFile;
        }

        static bool IsFileWithoutChildren(TreeNode node)
        {
            if (node == null)
                return false;

            if (IsMultiFile(node))
                return IsFileWithoutChildrenForMultiFile(node);

            return IsFileWithoutChildrenForFile(node);
        }

        static bool IsFileWithoutChildrenForMultiFile(TreeNode node)
        {
            foreach (TreeNode child in node.Children)
            {
                if (child == null)
                    continue;

                if (IsFileWithoutChildrenForFile(child))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the declaration has non-empty text but the Children list is null. An
        /// empty but non-null Children list does not count.
        /// </summary>
        static bool IsFileWithoutChildrenForFile(TreeNode node)
        {
            return !string.IsNullOrEmpty(node.Declaration.GetText()) && node.Children == null;
        }

        /// <summary>
        /// Every caller has already rejected a null node before calling this.
        /// </summary>
        static bool IsMultiFile(TreeNode node)
        {
            return node.Declaration is MultiFileDeclaration;
        }
    }

    /// <summary>
    /// Holds one contributor's result. Errors may be null when the parser's own error list was
    /// null.
    /// </summary>
    public class ContributorParsingErrors
    {
        public bool IsUnparsedFile;
        public bool IsUnrebuiltFile;
        public List<string> Errors;

        public ContributorParsingErrors(
            bool isUnparsedFile,
            bool isUnrebuiltFile,
            List<string> errors)
        {
            IsUnparsedFile = isUnparsedFile;
            IsUnrebuiltFile = isUnrebuiltFile;
            Errors = errors;
        }
    }
}
