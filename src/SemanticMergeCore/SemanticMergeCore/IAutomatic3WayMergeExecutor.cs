/*
 * Merges the base, source and destination files into a result path using a comparison method,
 * returning a bool.
 */
using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    public interface IAutomatic3WayMergeExecutor
    {
        bool Execute3WayMerge(
            string basePath, string srcPath, string dstPath, string resultPath,
            ComparisonMethodTypes comparisonMethod);
    }
}
