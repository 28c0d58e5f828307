/*
 * Produces the syntax tree and detected encoding of one revision. It writes the revision to a
 * temporary file with the language's extension, detects the file's encoding, reads the text and
 * parses it with the cached parser for the language.
 */
using System.Text;

using Codice.CM.Common;
using Codice.CM.SemanticMerge;

using Codice.CM.Common.Serialization;

using Codice.Utils;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    internal static class RevisionTreeNode
    {
        internal static TreeNodeWithEncoding Get(
            RevisionInfo revInfo,
            LanguageInfo languageInfo,
            IGetRevisionContent getRevisionContent)
        {
            IParser parser = SemanticParserCache.GetSemanticParser(languageInfo);

            Encoding encoding;
            TreeNode node = parser.Parse(
                GetContent(revInfo, languageInfo, getRevisionContent, out encoding));

            return new TreeNodeWithEncoding(node, encoding);
        }

        static string GetContent(
            RevisionInfo revInfo, LanguageInfo languageInfo,
            IGetRevisionContent getRevisionContent, out Encoding encoding)
        {
            // An absent revision parses as an empty string and reports a null encoding, which
            // callers treat as "no side".
            if (revInfo == null)
            {
                encoding = null;
                return string.Empty;
            }

            string tmpFile = TmpFSHelper.GetTmpFilePathWithExtension(languageInfo.Extension);

            try
            {
                getRevisionContent.WriteToTemporaryFile(revInfo, tmpFile);
                encoding = FileEncoding.Get(tmpFile);

                return SemanticMergeSource.ReadFile(tmpFile, encoding);
            }
            finally
            {
                // Runs even if writing or reading throws, so no temporary file is left behind.
                TmpFSHelper.DeleteTmpFile(tmpFile);
            }
        }
    }
}
