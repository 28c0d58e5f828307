/*
 * Drives a two-way semantic diff. The constructor picks a formatter and header printer for the
 * file language, and BuildMergeSource parses the first item's source and destination into trees
 * and records parsing errors. LaunchTextTool falls back to a plain external file comparison.
 * RestartDiff swaps in a rebuilt merge source, and configuration changes are either applied in
 * place or reported as needing a restart.
 */
using System;

using Codice.Client.Common;
using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public class DiffController : ITextToolLauncher
    {
        public SemanticToolInfo ToolInfo
        {
            get { return mToolInfo; }
        }

        public SemanticMergeSource MergeSource
        {
            get { return mMergeSource; }
        }

        public IHeaderPrinter HeaderPrinter
        {
            get { return mHeaderPrinter; }
        }

        public DiffController(SemanticToolInfo toolInfo, IParser parser, IDifferencesExecutor diffExecutor)
        {
            mToolInfo = toolInfo;
            mFormatter = FormatterFactory.GetFormatter(
                toolInfo.FileLanguage);

            mHeaderPrinter = HeaderPrinterFactory.CreateHeaderPrinter(
                mToolInfo.FileLanguage);

            mParser = parser;
            mDiffExecutor = diffExecutor;
        }

        public void BuildMergeSource()
        {
            mMergeSource = GetSemanticMergeSource();
        }

        /// <summary>
        /// Only ItemContributors[0] is read. The error container is built from the two parsed trees
        /// so callers can tell whether parsing or rebuilding failed.
        /// </summary>
        public SemanticMergeSource GetSemanticMergeSource()
        {
            var result = new SemanticMergeSource(mParser);

            result.SrcTree = result.GetTree(mToolInfo.ItemContributors[0].Src.FileInfo);
            result.DstTree = result.GetTree(mToolInfo.ItemContributors[0].Dst.FileInfo);

            result.ErrorContainer = new ParsingErrorsContainer(
                result.SrcTree, result.DstTree);

            return result;
        }

        /// <summary>
        /// For example, the title can read "semanticdiff from Foo.cs and Bar.cs".
        /// </summary>
        public string GenerateTitle()
        {
            ItemContributors itmContributors = mToolInfo.ItemContributors[0];

            string itemNamePath = GetFileName(itmContributors.Src.FileInfo);
            string updatedItemNamePath = GetFileName(itmContributors.Dst.FileInfo);

            return "semanticdiff from " + itemNamePath + " and " + updatedItemNamePath;
        }

        /// <summary>
        /// mMergeSource must first be set by BuildMergeSource or RestartDiff. When either file
        /// failed to parse or rebuild, the comparison is launched in wait-for-exit mode. Any
        /// exception ends up as an error message instead of propagating.
        /// </summary>
        public void LaunchTextTool()
        {
            try
            {
                if (mMergeSource.ErrorContainer.HasUnparsedFiles() ||
                    mMergeSource.ErrorContainer.HasUnrebuiltFiles())
                {
                    FileDiffToolExecutor.ShowDifferencesWaitForExit(
                        mToolInfo, mDiffExecutor);
                    return;
                }

                FileDiffToolExecutor.ShowDifferences(mToolInfo, mDiffExecutor);
            }
            catch (Exception ex)
            {
                GuiMessage.ShowError(ex.Message);
            }
        }

        public void RestartDiff(SemanticMergeSource mergeSource)
        {
            mMergeSource = mergeSource;
        }

        /// <summary>
        /// The formatter is recreated only when the language changes. mToolInfo stays the same
        /// object and is updated from the new configuration.
        /// </summary>
        public void ApplyConfigurationChanges(SemanticToolInfo newConfiguration)
        {
            if (mToolInfo.FileLanguage != newConfiguration.FileLanguage)
                mFormatter = FormatterFactory.GetFormatter(
                    newConfiguration.FileLanguage);

            mToolInfo.Update(newConfiguration);
        }

        /// <summary>
        /// Returns true when format-change inclusion, tab width, encoding or parser runner differ;
        /// a change of language alone returns false.
        /// </summary>
        public bool IsRestartNeededAfterConfigurationChanges(SemanticToolInfo newConfiguration)
        {
            return mToolInfo.IncludeFormatChange != newConfiguration.IncludeFormatChange ||
                mToolInfo.TabSpaces != newConfiguration.TabSpaces ||
                mToolInfo.DefaultEncoding != newConfiguration.DefaultEncoding ||
                mToolInfo.ParserRunnerInfo != newConfiguration.ParserRunnerInfo;
        }

        /// <summary>
        /// When there is no separate symbolic name, the path is cut to its last segment, so
        /// "/tmp/x/Foo.cs" becomes "Foo.cs". Otherwise the symbolic name is shown as is.
        /// </summary>
        string GetFileName(SemanticMergeFileInfo fileInfo)
        {
            if (fileInfo.FileName == fileInfo.SymbolicName)
                return System.IO.Path.GetFileName(fileInfo.FileName);

            return fileInfo.SymbolicName;
        }

        SemanticToolInfo mToolInfo;

        IFormatter mFormatter;

        IParser mParser;
        SemanticMergeSource mMergeSource;
        IHeaderPrinter mHeaderPrinter;
        IDifferencesExecutor mDiffExecutor;
    }
}
