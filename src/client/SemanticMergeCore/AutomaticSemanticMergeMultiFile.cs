/*
 * Runs an automatic semantic merge over several files at once and writes the results only when
 * nothing is left unsolved. The language's formatter is used both to compute the merge and to
 * build the result trees. A false return means at least one conflict stayed unsolved and
 * GenerateResultFile was not called.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Tree;
using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    public static class AutomaticSemanticMergeMultiFile
    {
        public static bool Merge(
            SemanticMergeSource mergeSource,
            List<string> resultPaths,
            List<Encoding> resultEncodings,
            Language language,
            ComparisonMethodTypes comparisonMethod,
            TextComparer.Settings textSettings)
        {
            IFormatter formatter = FormatterFactory.GetFormatter(language);

            SemanticMergeResult result = AutomaticSemanticMerge.CalculateMerge(
                mergeSource, true, textSettings, formatter);

            if (result.GetUnsolvedConflicts().Count > 0)
                return false;

            MultiFileResultTreeBuilder resultBuilder = new MultiFileResultTreeBuilder(
                mergeSource, resultPaths, resultEncodings, textSettings, formatter);

            AutomaticSemanticMerge.GenerateResultFile(
                resultBuilder, result, language);

            return true;
        }
    }
}
