/*
 * Parses source and destination text with the language's parser, diffs the two trees and returns
 * both trees with the differences and language.
 */
using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace XDiffGui.Semantic
{
    public static class SemanticDiffInfoCalculator
    {
        public static SemanticDiffInfo CalculateDifferences(
            string srcText, string dstText, LanguageInfo languageInfo, TextComparer.Settings textSettings)
        {
            IParser parser = ParserUtils.InitParser(languageInfo.Language);
            // The finally disposes the parser even when parsing or diffing throws.
            try
            {
                TreeNode srcTree = parser.Parse(srcText);
                TreeNode dstTree = parser.Parse(dstText);

                DiffTree diffTree = new DiffTree(srcTree, dstTree, textSettings,
                    FormatterFactory.GetFormatter(languageInfo.Language));
                // Diff runs before Differences is read into the result.
                diffTree.Diff();

                return new SemanticDiffInfo(srcTree, dstTree, diffTree.Differences, languageInfo.Language);
            }
            finally
            {
                ParserUtils.DisposeParser(parser);
            }
        }
    }
}
