/*
 * Wraps a semantic parser for one file's language. It finds the declaration at a line, or at a
 * line and column, and diffs a declaration between two method-history revisions. Init must be
 * called first: it picks the parser from the file's language and builds the DeclarationDiffer, and
 * the other methods use those fields. DeclarationInfo is the flattened description of a
 * declaration.
 */
using System.Collections.Generic;

using Codice.Client.Common;

using Codice.CM.Common;
using Codice.CM.SemanticMerge;

using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class DeclarationInfo
    {
        public string Name;
        public string Identifier;
        public long Position;
        public Location Start;
        public Location End;
        public string Text;

        /// <summary>
        /// Returns null for a null declaration. Name is the qualified name resolved against the
        /// tree, while Identifier is the declaration's own identifier. Position is not set here and
        /// stays 0.
        /// </summary>
        internal static DeclarationInfo GetDeclarationInfo(
            Declaration declaration, TreeNode tree)
        {
            if (declaration == null)
                return null;

            DeclarationInfo result = new DeclarationInfo();

            string declarationName = QualifiedNameResolver.GetQualifiedName(
                declaration, tree);

            result.Name = declarationName;
            result.Identifier = declaration.Identifier;
            result.Start = new Location(declaration.LocationSpan.StartLine, declaration.LocationSpan.StartColumn);
            result.End = new Location(declaration.LocationSpan.EndLine, declaration.LocationSpan.EndColumn);
            result.Text = declaration.GetText();

            return result;
        }
    }

    public class SemanticEngine
    {
        public SemanticEngine(string filePath)
        {
            mFilePath = filePath;
        }

        public void Init()
        {
            LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(mFilePath);
            mParser = SemanticParserCache.GetSemanticParser(languageInfo);

            // An unsupported language throws and leaves the differ unset.
            if (mParser == null)
                throw new CmClientException("UNRECOGNIZED_LANGUAGE");

            mDeclarationDiffer = new DeclarationDiffer(mParser,
                new TextComparer.Settings(4, false),
                FormatterFactory.GetFormatter(languageInfo.Language));
        }

        public DeclarationInfo GetDeclarationInfo(int line)
        {
            // A new finder is built on each call from the parser and file path, so nothing is kept
            // between calls.
            DeclarationInfoFinder finder = new DeclarationInfoFinder(mParser, mFilePath);
            return finder.GetDeclarationInfo(line);
        }

        public DeclarationInfo GetDeclarationInfo(int line, int column)
        {
            DeclarationInfoFinder finder = new DeclarationInfoFinder(mParser, mFilePath);
            return finder.GetDeclarationInfo(line, column);
        }

        /// <summary>
        /// Relies on the differ built in Init.
        /// </summary>
        public MethodStatus GetDifferences(
            MethodHistoryRevision parent,
            MethodHistoryRevision rev)
        {
            return mDeclarationDiffer.GetDifferences(parent, rev);
        }

        internal List<RevisionInfo> GetMergeAddedRevisions()
        {
            return mDeclarationDiffer.GetMergeAddedRevisions();
        }

        DeclarationDiffer mDeclarationDiffer;
        IParser mParser;
        string mFilePath;
    }
}
