/*
 * Main reads the command line into a SemanticToolInfo, starts the parser for the file's language,
 * and runs Diff or Merge on the first contributor entry. Diff prints one Describe line for each
 * semantic difference between source and destination. Merge calculates the merge, optionally
 * prints a conflicts report, and applies the configured automatic resolution. It then writes the
 * merge info, and either lists the conflicts left or builds and saves the result file.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.SemanticMerge.Gui.Controller;
using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui
{
    // The SemanticMerge tool without its window: a merge writes the result when every conflict
    // is solved (exit code 0) and reports the conflicts left otherwise (exit code 1); a diff
    // prints the differences. A file that can't be parsed goes to the configured text tool.
    public static class Program
    {
        public static int Main(string[] args)
        {
            GuiMessage.Initialize(new ConsoleGuiMessage());

            SemanticToolInfo toolInfo;
            IParser parser;
            // Only these steps are guarded: a failure prints just its message to standard error
            // and exits with 2. Exceptions in Diff or Merge propagate, after the finally below
            // disposes the parser.
            try
            {
                toolInfo = CommandLineInfoParser.GetSemanticToolInfo(
                    new SemanticCommandLineArguments(args, 0));
                parser = ParserUtils.InitParser(
                    toolInfo.FileLanguage, toolInfo.ParserRunnerInfo, toolInfo.IsExternalParserLogEnabled);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }

            try
            {
                if (toolInfo.IsSemanticDiff())
                    return Diff(toolInfo, parser);

                return Merge(toolInfo, parser);
            }
            finally
            {
                ParserUtils.DisposeParser(parser);
            }
        }

        static int Diff(SemanticToolInfo toolInfo, IParser parser)
        {
            SemanticMergeSource source = new SemanticMergeSource(parser);
            TreeNode srcTree = GetTree(source, toolInfo.ItemContributors[0].Src);
            TreeNode dstTree = GetTree(source, toolInfo.ItemContributors[0].Dst);

            // Either side failing IsParsed sends the pair to the external diff tool, whose success
            // gives 0 and failure gives 1.
            if (!IsParsed(srcTree) || !IsParsed(dstTree))
                return FileDiffToolExecutor.ShowDifferencesWaitForExit(toolInfo,
                    new ExternalDiffToolExecutor(toolInfo.ExternalDiffTool)) ? 0 : 1;

            DiffTree diff = new DiffTree(srcTree, dstTree, toolInfo.TextSettings,
                FormatterFactory.GetFormatter(toolInfo.FileLanguage));
            diff.Diff();

            // The exit code stays 0 whether or not any differences were found.
            foreach (Difference difference in diff.Differences.Differences)
                Console.WriteLine(Describe(difference));

            return 0;
        }

        static int Merge(SemanticToolInfo toolInfo, IParser parser)
        {
            IAutomatic3WayMergeExecutor mergeExecutor = new Automatic3WayMergeExecutor();
            SemanticMergeSource source = new SemanticMergeSource(
                ItemContributorsAdapter.AdaptToModel(toolInfo.ItemContributors), parser);

            if (parser == null || source.HasErrors)
                return FileMergeToolExecutor.MergeContributors(toolInfo,
                    new External3WayMergeToolExecutor(toolInfo.ExternalMergeTool)) ? 0 : 1;

            IFormatter formatter = FormatterFactory.GetFormatter(toolInfo.FileLanguage);
            SemanticMergeResult result = new MergeResolver(source, toolInfo.MergeDeclarations,
                toolInfo.TextSettings, formatter, mergeExecutor).CalculateMerge();

            // Printed before the automatic resolution below, so the report shows the conflicts as
            // calculated.
            if (toolInfo.ConflictsReportFile != null)
                new ConflictsReportPrinter(toolInfo, mergeExecutor).Print(result);

            // The same configurator decides below whether the resolver runs, and is also given to
            // it. TrueForAll is true on an empty list, so the resolver also runs when nothing is
            // unsolved.
            AutomaticConflictConfigurator configurator =
                new AutomaticConflictConfigurator(toolInfo.AutomaticConflictResolution);
            InteractiveConflictsResolver resolver = new InteractiveConflictsResolver(
                configurator, toolInfo, mergeExecutor);

            // The resolver retries a conflict until it is solved: only hand it over the
            // conflicts that the configuration solves.
            if (result.GetUnsolvedConflicts().TrueForAll(
                    c => configurator.GetResolutionType(c) != MergeContributorType.None))
                result = resolver.ResolveConflicts(source, result);

            // Written before the unsolved check, so the merge info is produced on both outcomes.
            PrintSemanticMergeResult.ToFile(toolInfo.MergeInfoOutput, result);

            IList<Conflict> unsolved = result.GetUnsolvedConflicts();
            if (unsolved.Count > 0)
            {
                // Prints the unlocalized name and the identifier from SrcDiff, or from DstDiff
                // when SrcDiff is null; a conflict named X on Foo prints "X Foo". No result file
                // is written in this case.
                foreach (Conflict conflict in unsolved)
                    Console.WriteLine("{0} {1}", conflict.GetUnlocalizedName(),
                        (conflict.SrcDiff ?? conflict.DstDiff).Declaration.Identifier);
                return 1;
            }

            ItemContributors contributors = toolInfo.ItemContributors[0];
            ResultTreeBuilder resultBuilder = new ResultTreeBuilder(source, contributors.ResultFile,
                contributors.ResultEncoding, toolInfo.TextSettings, formatter);
            resultBuilder.BuildResultTree(result.OperationsToApply, result.ModifiedModified, toolInfo.FileLanguage);
            resultBuilder.SaveResult();

            // Silent mode hides only the printed path; the file is saved either way.
            if (!toolInfo.IsSilent)
                Console.WriteLine(contributors.ResultFile);
            return 0;
        }

        static TreeNode GetTree(SemanticMergeSource source, SemanticContributorInfo contributor)
        {
            return source.GetTree(contributor.FileInfo);
        }

        static bool IsParsed(TreeNode tree)
        {
            // Parsed means a FileDeclaration root that is not marked IsUnrebuiltFile and has a
            // null or empty error list; a null tree gives false.
            FileDeclaration file = tree == null ? null : tree.Declaration as FileDeclaration;
            return file != null && !file.IsUnrebuiltFile && (file.Errors == null || file.Errors.Count == 0);
        }

        static string Describe(Difference difference)
        {
            DiffMoved moved = difference as DiffMoved;
            // With Type, Alias and Identifier printing as A, B and C, the line is "A B C"; a
            // DiffMoved adds its MovedType and the base identifier, giving "A B C (M, was D)".
            string text = string.Format("{0} {1} {2}", difference.Type,
                difference.Declaration.Alias, difference.Declaration.Identifier);

            if (moved == null)
                return text;

            return string.Format("{0} ({1}, was {2})", text, moved.MovedType, moved.BaseDeclaration.Identifier);
        }
    }
}
