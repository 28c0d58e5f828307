/*
 * Merges three versions of a file semantically and writes the merged file to resultPath. Merge
 * wraps the base, source and destination paths in a single contributor triple and parses them with
 * the parser for the given language. If any file cannot be parsed or rebuilt, it hands the job to
 * a plain text 3-way merge. Otherwise it calculates the merge, gives up with false if conflicts
 * remain unsolved, and builds and saves the result tree. File encodings are detected per file and
 * carried into the result.
 */
using System.Collections.Generic;

using Codice.Tree;
using Codice.Utils;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Merge;

namespace Codice.CM.SemanticMerge
{
    public static class AutomaticSemanticMerge
    {
        public static bool Merge(
            string basePath, string srcPath, string dstPath, string resultPath,
            Language language,
            ComparisonMethodTypes comparisonMethod,
            TextComparer.Settings textSettings)
        {
            // The list always holds exactly one contributor triple, which the encoding lookup
            // below depends on.
            List<SemanticMergeSource.ItemContributors> contributors =
                BuildContributors(basePath, srcPath, dstPath);

            IParser parser = ParserUtils.InitParser(language);

            SemanticMergeSource mergeSource = new SemanticMergeSource(contributors, parser);

            if (mergeSource.ErrorContainer.HasUnparsedFiles() ||
                mergeSource.ErrorContainer.HasUnrebuiltFiles())
            {
                // Fallback: the text merge's own success value is returned directly, and no
                // formatter or semantic result is involved.
                return Automatic3WayMerge.Merge(basePath, srcPath, dstPath, resultPath, comparisonMethod);
            }

            IFormatter formatter = FormatterFactory.GetFormatter(language);

            // true is passed as mergeDeclarations, so the formatter is also handed to the resolver
            // for declaration merging.
            SemanticMergeResult mergeResult = CalculateMerge(mergeSource, true, textSettings, formatter);

            // Any unsolved conflict returns false before a ResultTreeBuilder exists, so this path
            // never saves a partial result.
            if (mergeResult.GetUnsolvedConflicts().Count > 0)
                return false;

            ResultTreeBuilder resultBuilder = new ResultTreeBuilder(mergeSource, resultPath, 
                ResultEncoding.Get(contributors[0]), textSettings, formatter);
            
            GenerateResultFile(
               resultBuilder, mergeResult, language);

            return true;
        }

        public static SemanticMergeResult CalculateMerge(
            SemanticMergeSource mergeSource, bool mergeDeclarations,
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            // Always uses the in-process Automatic3WayMergeExecutor, not the external tool
            // executor.
            MergeResolver mergeResolver = new MergeResolver(mergeSource, mergeDeclarations,
                textSettings, formatter, new Automatic3WayMergeExecutor());

            return mergeResolver.CalculateMerge();
        }

        internal static void GenerateResultFile(
            ResultTreeBuilder resultBuilder,
            SemanticMergeResult mergeResult,
            Language language)
        {
            // The modified-modified conflicts are passed along with the operations, so their
            // resolutions can shape the result tree.
            resultBuilder.BuildResultTree(
               mergeResult.OperationsToApply,
               mergeResult.ModifiedModified,
               language);

            // Writing happens only here, after the whole tree is built.
            resultBuilder.SaveResult();
        }
          
        public static List<SemanticMergeSource.ItemContributors> BuildContributors(
            string basePath, string srcPath, string dstPath)
        {
            List<SemanticMergeSource.ItemContributors> contributors = new List<SemanticMergeSource.ItemContributors>();

            contributors.Add(BuildContributor(
                basePath,
                srcPath,
                dstPath));

            return contributors;
        }

        internal static SemanticMergeSource.ItemContributors BuildContributor(
            string basePath, string srcPath, string dstPath)
        {
            SemanticMergeSource.ItemContributors contributor = new SemanticMergeSource.ItemContributors();
            // Each file's encoding is read from disk when it is wrapped, so all three paths must
            // be readable at this point.
            contributor.Base = BuildSemanticContributor(basePath);
            contributor.Src = BuildSemanticContributor(srcPath);
            contributor.Dst = BuildSemanticContributor(dstPath);
            return contributor;
        }

        static SemanticMergeFileInfo BuildSemanticContributor(string path)
        {
            SemanticMergeFileInfo contributor = new SemanticMergeFileInfo();
            contributor.FileName = path;
            contributor.Encoding = FileEncoding.Get(path);

            return contributor;
        }
    }
}
