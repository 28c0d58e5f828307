/*
 * Runs a semantic merge session for one file or for a set of files. The contributors are parsed
 * into a merge source, and base-to-source and base-to-destination diffs are computed from it. The
 * merge is then resolved into conflicts and operations, the result tree is built, and drawing info
 * is derived for display. RestartMerge shows the order the calls need: set the source, build both
 * diffs, calculate the merge, then calculate the drawing. User actions such as resolving a
 * conflict, matching or unmatching first record the change and then rerun the merge, the result
 * tree and the drawing. In multi-file mode most getters delegate to a MultiFileController, which
 * receives diff results, trees and conflicts as they are computed.
 */
using System;
using System.Text;
using System.Collections.Generic;

using log4net;

using Codice.Client.Common;
using Codice.CM.Client.Differences.Graphic;

using Codice.CM.SemanticMerge.Gui.Model;
using static Codice.CM.SemanticMerge.Tree;

using XDiffGui.Semantic;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    /// <summary>
    /// Acts as the manual-edition saver and text-tool launcher, so the GUI reaches the merge state
    /// and the external tool through this single object.
    /// </summary>
    public class MergeController : IManualEditionSaver, ITextToolLauncher
    {
        /// <summary>
        /// Builds its parser from the tool info's language and parser runner settings and takes
        /// every executor as an argument, so no external tool executor is created from the
        /// configured tool paths.
        /// </summary>
        public class NunitTestMergeController : MergeController
        {
            public NunitTestMergeController(
                SemanticToolInfo toolInfo,
                ColorConfiguration colorConfiguration,
                IAutomatic3WayMergeExecutor automatic3WayMergeExecutor,
                I3WayMergeExecutor threeWayMergeExecutor,
                I2WayMergeExecutor twoWayMergeExecutor,
                IDifferencesExecutor diffExecutor)
                : base(
                    toolInfo,
                    ParserUtils.InitParser(
                        toolInfo.FileLanguage,
                        toolInfo.ParserRunnerInfo,
                        toolInfo.IsExternalParserLogEnabled),
                    colorConfiguration,
                    automatic3WayMergeExecutor,
                    threeWayMergeExecutor,
                    twoWayMergeExecutor,
                    diffExecutor)
            { }
        }

        /// <summary>
        /// Created once per controller from the color configuration and reused by every
        /// CalculateDrawingInfo call; SrcText, BaseText and DstText are read from it.
        /// </summary>
        DrawingInfoCalculator mDrawingInfoCalculator;
        DrawingInfo mDrawingInfo;
        /// <summary>
        /// Lazy caches where null means not yet computed; CalculateMerge clears both in its finally
        /// block, so they are always rebuilt from the latest merge result on the next access.
        /// </summary>
        List<Conflict> mPendingConflicts;
        List<ConflictContainer> mPendingConflictContainers;

        /// <summary>
        /// Replaced, not updated, by BuildSrcDiffs and BuildDstDiffs; they stay null until those
        /// run, so the diff properties below throw NullReferenceException before then.
        /// </summary>
        DiffTree mSrcDiffTree;
        DiffTree mDstDiffTree;
        /// <summary>
        /// Holds the outcome of the last successful CalculateMerge; when the resolver throws
        /// SmConflictCannotBeResolvedException the previous value is kept.
        /// </summary>
        SemanticMergeResult mMergeResult;
        MergeResolver mMergeResolver;

        /// <summary>
        /// Set to true by InitializeFromToolInfo, which also runs on every configuration change,
        /// and cleared only by SaveResult; GetAskForExitMessage reads it.
        /// </summary>
        bool mbArePendingChangesToSave;

        DependentConflictsResolver mDependentConflictsResolver;
        ConflictContainerBuilder mConflictGrouper;
        ResultTreeBuilder mResultBuilder;
        ConflictsResolver mConflictsResolver;
        DifferenceDescriptionResolver mDifferenceDescriptionResolver;
        SemanticMergeSource mMergeSource;
        SemanticToolInfo mToolInfo;

        IParser mParser;
        IHeaderPrinter mHeaderPrinter;
        IAutomatic3WayMergeExecutor mAutomatic3WayMergeExecutor;
        I3WayMergeExecutor m3WayMergeExecutor;
        I2WayMergeExecutor m2WayMergeExecutor;
        IDifferencesExecutor mDiffExecutor;

        /// <summary>
        /// Created only when the tool info is multi-file; every multi-file branch below
        /// dereferences it without a null check.
        /// </summary>
        MultiFileController mMultiFileController;
        IFormatter mFormatter;

        public DiffResult SrcDiffResult { get { return mSrcDiffTree.Differences; } }
        public DiffResult DstDiffResult { get { return mDstDiffTree.Differences; } }

        public SemanticToolInfo ToolInfo { get { return mToolInfo; } }

        public IHeaderPrinter HeaderPrinter { get { return mHeaderPrinter; } }

        public SemanticMergeSource MergeSource { get { return mMergeSource; } }
        public SemanticMergeResult MergeResult { get { return mMergeResult; } }

        public string SrcText { get { return mDrawingInfoCalculator.SrcText; } }
        public string BaseText { get { return mDrawingInfoCalculator.BaseText; } }
        public string DstText { get { return mDrawingInfoCalculator.DstText; } }
        public DrawingInfo DrawingInfo { get { return mDrawingInfo; } }

        public List<Difference> SrcDiffs { get {  return SrcDiffResult.Differences; } }
        public List<Difference> DstDiffs { get { return DstDiffResult.Differences; } }

        /// <summary>
        /// Both query mMergeResult, so they need CalculateMerge to have run at least once.
        /// </summary>
        public IList<Conflict> SolvedConflicts { get { return mMergeResult.GetSolvedConflicts(); } }
        public int NumUnsolvedConflicts { get { return mMergeResult.GetUnsolvedConflicts().Count; } }

        public IDifferencesExecutor DifferencesExecutor { get { return mDiffExecutor; } }

        /// <summary>
        /// Set once the external tool has merged the whole file and never cleared; while true, no
        /// exit confirmation is asked.
        /// </summary>
        bool mbResolvedExternally = false;

        static readonly ILog mLog = LogManager.GetLogger("MergeController");

        /// <summary>
        /// Builds the three external executors from the tool paths in toolInfo; only the automatic
        /// 3-way executor is passed in. mParser is assigned before initialization because later
        /// merge-source creation reads it.
        /// </summary>
        public MergeController(
            SemanticToolInfo toolInfo,
            IParser parser,
            ColorConfiguration colorConfiguration,
            IAutomatic3WayMergeExecutor automatic3WayMergeExecutor)
        {
            mParser = parser;

            InitializeFromToolInfo(toolInfo);
            InitializeExecutorsFromToolInfo(toolInfo);

            mAutomatic3WayMergeExecutor = automatic3WayMergeExecutor;
            mDrawingInfoCalculator = new DrawingInfoCalculator(colorConfiguration);
        }

        /// <summary>
        /// Takes all executors from the caller instead of building external ones, which lets the
        /// test subclass inject its own.
        /// </summary>
        public MergeController(
            SemanticToolInfo toolInfo,
            IParser parser,
            ColorConfiguration colorConfiguration,
            IAutomatic3WayMergeExecutor automatic3WayMergeExecutor,
            I3WayMergeExecutor threeWayMergeExecutor,
            I2WayMergeExecutor twoWayMergeExecutor,
            IDifferencesExecutor diffExecutor)
        {
            mParser = parser;

            InitializeFromToolInfo(toolInfo);

            m3WayMergeExecutor = threeWayMergeExecutor;
            m2WayMergeExecutor = twoWayMergeExecutor;
            mDiffExecutor = diffExecutor;

            mAutomatic3WayMergeExecutor = automatic3WayMergeExecutor;
            mDrawingInfoCalculator = new DrawingInfoCalculator(colorConfiguration);
        }

        void InitializeExecutorsFromToolInfo(SemanticToolInfo newToolInfo)
        {
            m3WayMergeExecutor = new External3WayMergeToolExecutor(newToolInfo.ExternalMergeTool);
            m2WayMergeExecutor = new External2WayMergeToolExecutor(newToolInfo.External2WayMergeTool);
            mDiffExecutor = new ExternalDiffToolExecutor(newToolInfo.ExternalDiffTool);
        }

        /// <summary>
        /// Rebuilds the formatter, header printer, conflict grouper and both resolvers from the
        /// language, so any state held by the previous ConflictsResolver or
        /// DependentConflictsResolver is dropped on a configuration change.
        /// </summary>
        void InitializeFromToolInfo(SemanticToolInfo newToolInfo)
        {
            mToolInfo = newToolInfo;
            mFormatter = FormatterFactory.GetFormatter(mToolInfo.FileLanguage);

            mHeaderPrinter = HeaderPrinterFactory.CreateHeaderPrinter(mToolInfo.FileLanguage);
            mConflictGrouper = new ConflictContainerBuilder(mHeaderPrinter);

            mConflictsResolver = new ConflictsResolver();

            mDependentConflictsResolver = new DependentConflictsResolver();

            mbArePendingChangesToSave = true;

            // In single-file mode the method stops here, so mMultiFileController is neither
            // created nor replaced.
            if (!mToolInfo.IsMultiFile())
                return;

            mMultiFileController = new MultiFileController(mToolInfo.ItemContributors);
        }

        /// <summary>
        /// The text tool launched from the GUI is the whole-file external merge; its boolean result
        /// is discarded.
        /// </summary>
        void ITextToolLauncher.LaunchTextTool()
        {
            ExecuteExternalMergeTool();
        }

        /// <summary>
        /// Must run before BuildSrcDiffs and BuildDstDiffs. The description resolver always takes
        /// the owners of the first contributor entry, even when there are several files.
        /// </summary>
        public void BuildMergeSource()
        {
            SetMergeSource(GetSemanticMergeSource());
            mDifferenceDescriptionResolver = new DifferenceDescriptionResolver(
                mMergeSource, mToolInfo.ItemContributors[0].Src.Owner, mToolInfo.ItemContributors[0].Dst.Owner);
        }

        public void BuildSrcDiffs()
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.BuildSrcDiffs);
            // Manual matches stored in the merge source are passed in, so after
            // BuildContributorDiffs a new tree is built that includes them.
            mSrcDiffTree = new DiffTree(
                 mMergeSource.BaseTree,
                 mMergeSource.SrcTree,
                 mToolInfo.TextSettings,
                 mFormatter,
                 mMergeSource.SrcManualMatches);

            mSrcDiffTree.Diff();

            // Pushes the new diffs to the multi-file controller so that the per-file getters and
            // the drawing see them.
            if (mToolInfo.IsMultiFile())
                mMultiFileController.SetSrcDiffResult(mSrcDiffTree.Differences);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.BuildSrcDiffs);
        }

        public void BuildDstDiffs()
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.BuildDstDiffs);
            mDstDiffTree = new DiffTree(
                 mMergeSource.BaseTree,
                 mMergeSource.DstTree,
                 mToolInfo.TextSettings,
                 mFormatter,
                 mMergeSource.DstManualMatches);

            mDstDiffTree.Diff();

            if (mToolInfo.IsMultiFile())
                mMultiFileController.SetDstDiffResult(mDstDiffTree.Differences);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.BuildDstDiffs);
        }

        /// <summary>
        /// Uses the configured MergeDeclarations flag, unlike ProcessAllMerges, which can force it
        /// to true.
        /// </summary>
        public void CalculateMerge()
        {
            CalculateMerge(mToolInfo.MergeDeclarations);
        }

        /// <summary>
        /// Creates a new result builder on each call, so result file and encoding changes made
        /// since the last run take effect. The drawing info is computed after the result tree
        /// because it reads that tree.
        /// </summary>
        public void CalculateMergeDrawing()
        {
            int startTime = Environment.TickCount;

            mResultBuilder = GetResultBuilder();

            BuildResultTree();

            CalculateDrawingInfo();

            mLog.DebugFormat("CalculateMergeDrawing time {0} ms", Environment.TickCount - startTime);
        }

        /// <summary>
        /// In single-file mode this returns mPendingConflicts, which is filled only through
        /// GetConflicts; it is null until the conflict containers have been requested after the
        /// last merge.
        /// </summary>
        public List<Conflict> GetConflictsForCurrentFile()
        {
            if (mToolInfo.IsMultiFile())
                return mMultiFileController.GetConflicts();

            return mPendingConflicts;
        }

        public List<Difference> GetSrcDiffsForCurrentFile()
        {
            if (mToolInfo.IsMultiFile())
                return mMultiFileController.GetSrcDiffResult().Differences;

            return SrcDiffs;
        }

        public List<Difference> GetDstDiffsForCurrentFile()
        {
            if (mToolInfo.IsMultiFile())
                return mMultiFileController.GetDstDiffResult().Differences;

            return DstDiffs;
        }

        /// <summary>
        /// Computing the containers calls GetConflicts first, so mPendingConflicts is already
        /// filled when both lists are handed to the multi-file controller. The handoff happens only
        /// on recomputation, and afterwards the controller's view for the current file is returned.
        /// </summary>
        public List<ConflictContainer> GetConflictContainersForCurrentFile()
        {
            if (mPendingConflictContainers == null)
            {
                mPendingConflictContainers = GetPendingConflictContainers(mMergeResult);

                if (mToolInfo.IsMultiFile())
                {
                    mMultiFileController.SetConflicts(mPendingConflicts, mPendingConflictContainers);
                }
            }

            if (mToolInfo.IsMultiFile())
            {
                return mMultiFileController.GetConflictContainers();
            }

            return mPendingConflictContainers;
        }

        /// <summary>
        /// Same lazy cache without forwarding to the multi-file controller, so it returns the
        /// containers for the whole merge.
        /// </summary>
        public List<ConflictContainer> GetConflictContainers()
        {
            if (mPendingConflictContainers == null)
                mPendingConflictContainers = GetPendingConflictContainers(mMergeResult);

            return mPendingConflictContainers;
        }

        /// <summary>
        /// In multi-file mode the base tree, source tree and diff result of the current file come
        /// from the controller; otherwise the merge-source trees and the full source diffs are
        /// used.
        /// </summary>
        public SemanticDiffInfo GetSrcDiffInfo()
        {
            if (mToolInfo.IsMultiFile())
            {
                return new SemanticDiffInfo(
                    mMultiFileController.GetBaseTree(),
                    mMultiFileController.GetSrcTree(),
                    mMultiFileController.GetSrcDiffResult(),
                    mToolInfo.FileLanguage);
            }

            return new SemanticDiffInfo(
                mMergeSource.BaseTree,
                mMergeSource.SrcTree,
                mSrcDiffTree.Differences,
                mToolInfo.FileLanguage);
        }

        public SemanticDiffInfo GetDstDiffInfo()
        {
            if (mToolInfo.IsMultiFile())
            {
                return new SemanticDiffInfo(
                    mMultiFileController.GetBaseTree(),
                    mMultiFileController.GetDstTree(),
                    mMultiFileController.GetDstDiffResult(),
                    mToolInfo.FileLanguage);
            }

            return new SemanticDiffInfo(
                mMergeSource.BaseTree,
                mMergeSource.DstTree,
                mDstDiffTree.Differences,
                mToolInfo.FileLanguage);
        }

        public ItemContributors GetContributors()
        {
            if (mToolInfo.IsMultiFile())
                return mMultiFileController.GetContributors();

            return mToolInfo.ItemContributors[0];
        }

        /// <summary>
        /// The null check on the merge source's result tree runs before the multi-file delegation,
        /// so no result tree means null in both modes.
        /// </summary>
        public TreeNode GetResultTree()
        {
            if (mMergeSource.ResultTree == null)
                return null;

            if (mToolInfo.IsMultiFile())
                return mMultiFileController.GetResultTree();

            return mMergeSource.ResultTree;
        }

        /// <summary>
        /// Returns the empty string when no result tree exists; otherwise the full text of
        /// GetResultTree, which is the current file's tree in multi-file mode.
        /// </summary>
        public string GetResultText()
        {
            if (mMergeSource.ResultTree == null)
                return string.Empty;

            return GetResultTree().GetFullText();
        }

        /// <summary>
        /// Merges all contributors with the external 3-way tool. It returns false without changing
        /// state when that fails, and marks the merge as resolved externally on success.
        /// </summary>
        public bool ExecuteExternalMergeTool()
        {
            if (!FileMergeToolExecutor.MergeContributors(mToolInfo, m3WayMergeExecutor))
                return false;

            SetAsResolvedExternally();
            return true;
        }

        /// <summary>
        /// Every contributor value other than Source yields the destination diff tree.
        /// </summary>
        public DiffTree GetContributorDiffTree(Contributor contributor)
        {
            if (contributor == Contributor.Source)
            {
                return mSrcDiffTree;
            }

            return mDstDiffTree;
        }

        /// <summary>
        /// The match goes into that side's diff tree. That side's diffs are rebuilt and the merge
        /// is rerun so that conflicts and drawing reflect it; the other side's diffs are left as
        /// they are.
        /// </summary>
        public void Match(Contributor contributor, Difference source, Difference destination)
        {
            DoMatch(contributor, source, destination);

            BuildContributorDiffs(contributor);

            RecalculateMerge();
        }

        /// <summary>
        /// Actions not listed here do nothing. renameParams is read only by Rename.
        /// </summary>
        public void ResolveConflict(
            Conflict conflict, ResolveConflictAction action, params string[] renameParams)
        {
            switch (action)
            {
                case ResolveConflictAction.Merge:
                    Merge(conflict);
                    break;

                case ResolveConflictAction.TwoWayMerge:
                    TwoWayMerge(conflict);
                    break;

                case ResolveConflictAction.KeepSource:
                    KeepSource(conflict);
                    break;

                case ResolveConflictAction.KeepDestination:
                    KeepDestination(conflict);
                    break;

                case ResolveConflictAction.KeepBoth:
                    KeepBoth(conflict);
                    break;

                case ResolveConflictAction.Rename:
                    Rename(conflict, renameParams);
                    break;
            }
        }

        /// <summary>
        /// The unmatch is keyed by the changed difference's base declaration, its declaration and
        /// its parent id; the same contributor diffs are then rebuilt and the merge rerun.
        /// </summary>
        public void Unmatch(Contributor contributor, DiffChanged diff)
        {
            DoUnMatch(contributor, diff.BaseDeclaration, diff.Declaration, diff.ParentId);

            BuildContributorDiffs(contributor);

            RecalculateMerge();
        }

        /// <summary>
        /// Creates the builder if CalculateMergeDrawing has not, then applies the pending
        /// operations and the modified-modified list from the last merge result.
        /// </summary>
        public void BuildResultTree()
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.BuildResultTree);

            if (mResultBuilder == null)
                mResultBuilder = GetResultBuilder();

            mResultBuilder.BuildResultTree(
                mMergeResult.OperationsToApply,
                mMergeResult.ModifiedModified,
                mToolInfo.FileLanguage);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.BuildResultTree);
        }

        /// <summary>
        /// With MergeDeclarations off, the merge is first recomputed with declarations merged and
        /// the result tree rebuilt. Each unsolved modified-modified conflict then goes to the
        /// external tool. If none is solved and MergeDeclarations is on, nothing has changed and
        /// the method returns false. If none is solved and it is off, the drawing is refreshed to
        /// match the rebuilt tree and the method returns true. For example, two solved conflicts
        /// are recorded as solved, the merge is recalculated and true is returned.
        /// </summary>
        public bool ProcessAllMerges()
        {
            if (!mToolInfo.MergeDeclarations)
            {
                CalculateMerge(true);
                BuildResultTree();
            }

            List<ModifiedModifiedConflict> solvedConflicts =
                GetManualSolvedConflicts();

            if (solvedConflicts.Count == 0)
            {
                if (mToolInfo.MergeDeclarations)
                    return false;

                CalculateDrawingInfo();
                return true;
            }

            Conflict[] conflicts = solvedConflicts.ToArray();

            RecalculateMergeAfterResolveConflicts(conflicts);

            return true;
        }

        /// <summary>
        /// The formatter is replaced early when the language changes, and re-initialization
        /// rebuilds the resolvers and sets the pending-save flag. A user-chosen result encoding is
        /// copied to every contributor and clears its encoding-conflict flag. Diffs and the merge
        /// are not recomputed here; IsRestartNeededAfterConfigurationChanges tells the caller
        /// whether RestartMerge is needed.
        /// </summary>
        public void ApplyConfigurationChanges(SemanticToolInfo newConfiguration)
        {
            if (newConfiguration.FileLanguage != mToolInfo.FileLanguage)
                mFormatter = FormatterFactory.GetFormatter(newConfiguration.FileLanguage);

            mToolInfo.Update(newConfiguration);

            InitializeFromToolInfo(mToolInfo);

            if (mToolInfo.UserResultEncoding == null)
                return;

            foreach (ItemContributors itemContributors in mToolInfo.ItemContributors)
            {
                itemContributors.HasEncodingConflict = false;
                itemContributors.ResultEncoding = mToolInfo.UserResultEncoding;
            }
        }

        /// <summary>
        /// Reruns the whole pipeline in its required order on a new source. Automatic tool merges
        /// run last because they need the merge result and the result tree.
        /// </summary>
        public void RestartMerge(SemanticMergeSource mergeSource)
        {
            SetMergeSource(mergeSource);

            BuildSrcDiffs();
            BuildDstDiffs();

            CalculateMerge();
            CalculateMergeDrawing();

            if (mToolInfo.ProcessAllMerges)
                ProcessAllMerges();
        }

        /// <summary>
        /// Moves a result node under destination at index. It does nothing when source has no
        /// parent in the merge source's result tree, and removing the node before adding it keeps
        /// it from appearing twice.
        /// </summary>
        public void PerformRearrange(TreeNode source, TreeNode destination, int index)
        {
            TreeNode parent = TreeNodeFinder.FindParent(source, mMergeSource.ResultTree);

            if (parent == null)
                return;

            parent.Children.Remove(source);
            destination.AddChild(source, index);
        }

        public void SetAsResolvedExternally()
        {
            mbResolvedExternally = true;
        }

        /// <summary>
        /// Ignored in multi-file mode. The name goes to the first contributor, from which
        /// GetResultBuilder reads it later, and to the current builder if one exists.
        /// </summary>
        public void SetResultFile(string fileName)
        {
            if (mToolInfo.IsMultiFile())
                return;

            mToolInfo.ItemContributors[0].ResultFile = fileName;

            if (mResultBuilder != null)
                mResultBuilder.SetResultFile(fileName);
        }

        /// <summary>
        /// Records merged text as the resolution of a conflict, then rebuilds everything through
        /// RecalculateMergeAfterResolveConflicts.
        /// </summary>
        public void DoMerge(Conflict conflict, string resultText)
        {
            mConflictsResolver.Resolve(
                conflict, ResolveConflictAction.Merge, resultText);

            RecalculateMergeAfterResolveConflicts(new Conflict[] { conflict });
        }

        /// <summary>
        /// Parses every contributor with mParser after adapting the tool's contributors to the
        /// model; the time is recorded under BuildMergeSource.
        /// </summary>
        public SemanticMergeSource GetSemanticMergeSource()
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.BuildMergeSource);

            SemanticMergeSource result = new SemanticMergeSource(
                ItemContributorsAdapter.AdaptToModel(mToolInfo.ItemContributors), mParser);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.BuildMergeSource);

            return result;
        }

        /// <summary>
        /// In multi-file mode only the current file is drawn: its trees and diffs come from the
        /// controller, and the merge result is narrowed by GetMergeResultForCurrentFile. Otherwise
        /// the first contributor and the merge-source trees are used.
        /// </summary>
        public void CalculateDrawingInfo()
        {
            if (mToolInfo.IsMultiFile())
            {
                mDrawingInfoCalculator.SetContributors(
                    mMultiFileController.GetContributors());

                mDrawingInfo = mDrawingInfoCalculator.CalculateMergeInfo(
                                    mMultiFileController.GetSrcTree(),
                                    mMultiFileController.GetDstTree(),
                                    mMultiFileController.GetResultTree(),
                                    mMultiFileController.GetMergeResultForCurrentFile(mMergeResult),
                                    mMultiFileController.GetSrcDiffResult(),
                                    mMultiFileController.GetDstDiffResult());
                return;
            }

            mDrawingInfoCalculator.SetContributors(mToolInfo.ItemContributors[0]);

            mDrawingInfo = mDrawingInfoCalculator.CalculateMergeInfo(
                                mMergeSource.SrcTree,
                                mMergeSource.DstTree,
                                mMergeSource.ResultTree,
                                mMergeResult,
                                mSrcDiffTree.Differences,
                                mDstDiffTree.Differences);
        }

        /// <summary>
        /// Colors only affect drawing, so the merge and the result tree are not recomputed.
        /// </summary>
        public void CalculateColorsConfigurationChanged()
        {
            CalculateDrawingInfo();
        }

        public SemanticMergeSource.FileTrees GetFileTrees()
        {
            if (mToolInfo.IsMultiFile())
                return mMultiFileController.GetFileTrees();

            return mMergeSource.Trees;
        }

        /// <summary>
        /// Delegates to the multi-file controller, which exists only in multi-file mode.
        /// </summary>
        public MultiFileController.CurrentFileInfo GetCurrentFileInfo()
        {
            return mMultiFileController.GetCurrentFileInfo();
        }

        /// <summary>
        /// Returns an empty list when the 3-way executor reports itself invalid. Each unsolved
        /// modified-modified conflict whose tool run yields text is resolved with the Merge action
        /// and collected; the rest stay unsolved. The caller records the returned conflicts as
        /// solved.
        /// </summary>
        List<ModifiedModifiedConflict> GetManualSolvedConflicts()
        {
            List<ModifiedModifiedConflict> result =
                new List<ModifiedModifiedConflict>();

            if (!m3WayMergeExecutor.CheckIsValid())
                return result;

            foreach (ModifiedModifiedConflict
                     conflict in mMergeResult.GetUnsolvedModifiedModifiedConflicts())
            {
                string proposedMerge;

                if (!ConflictMergeToolExecutor.TryMergeConflict(
                     conflict,
                     mToolInfo,
                     mHeaderPrinter,
                     m3WayMergeExecutor,
                     out proposedMerge))
                {
                    continue;
                }

                mConflictsResolver.Resolve(
                         conflict, ResolveConflictAction.Merge, proposedMerge);

                result.Add(conflict);
            }

            return result;
        }

        /// <summary>
        /// Builds a fresh MergeResolver from the current merge source on each run. When a recorded
        /// resolution cannot be applied, a localized warning quoting the error is shown and that
        /// conflict is marked unsolved again. Both conflict caches are cleared whether or not an
        /// exception occurs.
        /// </summary>
        void CalculateMerge(bool mergeDeclarations)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.CalculateMerge);

            try
            {
                mMergeResolver = new MergeResolver(
                                    mMergeSource,
                                    mergeDeclarations,
                                    mToolInfo.TextSettings,
                                    mFormatter,
                                    mAutomatic3WayMergeExecutor);

                mMergeResult = mMergeResolver.CalculateMerge();
            }
            catch (SmConflictCannotBeResolvedException ex)
            {
                GuiMessage.ShowWarning(string.Format(
                    SemanticLocalization.GetString(
                        SemanticLocalization.Name.ConflictResolvedNotAutomatically),
                    ex.Error.Message));

                RemoveConflictResolution(ex.Conflict);
            }
            finally
            {
                mPendingConflicts = null;
                mPendingConflictContainers = null;
            }

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.CalculateMerge);
        }

        /// <summary>
        /// Multi-file mode is detected from the base tree's root declaration type, not from the
        /// tool info. Result files and encodings are gathered in contributor order, so the two
        /// lists line up by index.
        /// </summary>
        ResultTreeBuilder GetResultBuilder()
        {
            if (mMergeSource.BaseTree.Declaration is MultiFileDeclaration)
            {
                List<string> resultFiles = new List<string>();
                List<System.Text.Encoding> resultEncoding = new List<System.Text.Encoding>();

                foreach (ItemContributors itemContributor in mToolInfo.ItemContributors)
                {
                    resultFiles.Add(itemContributor.ResultFile);
                    resultEncoding.Add(itemContributor.ResultEncoding);
                }

                return new MultiFileResultTreeBuilder(mMergeSource, resultFiles, resultEncoding, mToolInfo.TextSettings, mFormatter);
            }

            ItemContributors itemsContributors = mToolInfo.ItemContributors[0];

            return new ResultTreeBuilder(
                mMergeSource,
                itemsContributors.ResultFile,
                itemsContributors.ResultEncoding,
                mToolInfo.TextSettings,
                mFormatter);
        }

        /// <summary>
        /// Uses the multi-file controller's current contributors or the first entry; it is used
        /// only for the window title.
        /// </summary>
        string GetResultFileName()
        {
            ItemContributors item = mToolInfo.IsMultiFile() ?
                mMultiFileController.GetContributors() : mToolInfo.ItemContributors[0];

            return SemanticToolInfo.GetResultFileName(item);
        }

        /// <summary>
        /// When the tool yields no proposed text, the conflict stays unresolved and nothing is
        /// recalculated.
        /// </summary>
        void Merge(Conflict conflict)
        {
            string proposedMerge;

            if (!ConflictMergeToolExecutor.TryMergeConflict(
                conflict,
                mToolInfo,
                mHeaderPrinter,
                m3WayMergeExecutor,
                out proposedMerge))
                return;

            DoMerge(conflict, proposedMerge);
        }

        /// <summary>
        /// Container declarations are rejected with an exception before any tool runs. The 2-way
        /// tool is given the whole source and destination trees along with the conflict.
        /// </summary>
        void TwoWayMerge(Conflict conflict)
        {
            if (ContainerDeclaration.IsContainer(conflict.SrcDiff.Declaration))
                throw new Exception("At the moment, it is only available" +
                    " 2-way merge for single declarations, not containers.");

            string proposedMerge;

            if (!ConflictTwoWayMergeToolExecutor.TryMergeConflict(
                conflict,
                mMergeSource.SrcTree,
                mMergeSource.DstTree,
                mToolInfo,
                mHeaderPrinter,
                m2WayMergeExecutor,
                out proposedMerge))
                return;

            DoMerge(conflict, proposedMerge);
        }

        /// <summary>
        /// Keep actions need no merged text, so an empty string is passed as the resolution data.
        /// </summary>
        void KeepSource(Conflict conflict)
        {
            mConflictsResolver.Resolve(
                conflict, ResolveConflictAction.KeepSource, string.Empty);

            RecalculateMergeAfterResolveConflicts(new Conflict[] { conflict });
        }

        void KeepDestination(Conflict conflict)
        {
            mConflictsResolver.Resolve(
                conflict, ResolveConflictAction.KeepDestination, string.Empty);

            RecalculateMergeAfterResolveConflicts(new Conflict[] { conflict });
        }

        void KeepBoth(Conflict conflict)
        {
            mConflictsResolver.Resolve(
                conflict, ResolveConflictAction.KeepBoth, string.Empty);

            RecalculateMergeAfterResolveConflicts(new Conflict[] { conflict });
        }

        /// <summary>
        /// When source is a Deleted difference, the call is ManualMatch(source declaration,
        /// destination declaration, destination parent id). Otherwise the roles swap: the
        /// destination declaration goes first and the source parent id is used.
        /// </summary>
        void DoMatch(Contributor contributor, Difference source, Difference destination)
        {
            if(source.Type == DifferenceType.Deleted)
            {
                ManualMatch(contributor, source.Declaration, destination.Declaration, destination.ParentId);
                return;
            }

            ManualMatch(contributor, destination.Declaration, source.Declaration, source.ParentId);
        }

        /// <summary>
        /// Groups the pending conflicts with the operations still to apply and those already
        /// applied, then fills the descriptions. The grouping reads mMergeResult.
        /// </summary>
        List<ConflictContainer> GetPendingConflictContainers(
            SemanticMergeResult mergeResult)
        {
            List<ConflictContainer> result =
                mConflictGrouper.CalculateInfo(
                    GetConflicts(),
                    mMergeResult.OperationsToApply,
                    mMergeResult.OperationsApplied);

            CalculateDifferenceDescriptions(result);
            return result;
        }

        /// <summary>
        /// Filled lazily after each merge; conflicts that the dependent resolver solved
        /// automatically are excluded.
        /// </summary>
        List<Conflict> GetConflicts()
        {
            if (mPendingConflicts == null)
            {
                mPendingConflicts = GetPendingConflicts(
                    mMergeResult.Conflicts,
                    mDependentConflictsResolver.AutomaticallySolvedConflicts);
            }

            return mPendingConflicts;
        }

        /// <summary>
        /// Removes the automatically solved conflicts from the given list in place and returns that
        /// same list, so the merge result's Conflicts list itself is shortened.
        /// </summary>
        List<Conflict> GetPendingConflicts(
            List<Conflict> conflicts, List<Conflict> automaticallySolvedConflicts)
        {
            if (automaticallySolvedConflicts.Count == 0)
                return conflicts;

            foreach (Conflict conflict in automaticallySolvedConflicts)
            {
                conflicts.Remove(conflict);
            }

            return conflicts;
        }

        /// <summary>
        /// The new name is the first parameter; when there are no parameters, an empty name is
        /// recorded.
        /// </summary>
        void Rename(Conflict conflict, string[] resolutionParams)
        {
            string newName = string.Empty;

            if (resolutionParams != null && resolutionParams.Length > 0)
                newName = resolutionParams[0];

            mConflictsResolver.Resolve(conflict, ResolveConflictAction.Rename, newName);

            RecalculateMergeAfterResolveConflicts(new Conflict[] { conflict });
        }

        void CalculateDifferenceDescriptions(List<ConflictContainer> conflictContainers)
        {
            foreach (ConflictContainer conflictContainer in conflictContainers)
            {
                CalculateDifferenceDescription(conflictContainer);
            }
        }

        void ManualMatch(Contributor contributor, Declaration source, Declaration destination, long parentId)
        {
            DiffTree contributorDiffTree = GetContributorDiffTree(contributor);
            contributorDiffTree.ManualMatch(source, destination, parentId);
        }

        /// <summary>
        /// The container's own diffs always get qualified descriptions. A conflict's two diffs get
        /// qualified names only when it is not an evil-twin conflict and it affects different
        /// declarations. The conflict description receives the opposite flag: for a conflict on one
        /// declaration the diffs are unqualified, and the description is resolved against the base
        /// tree.
        /// </summary>
        void CalculateDifferenceDescription(ConflictContainer container)
        {
            foreach (Difference difference in container.SourceDiffs)
            {
                difference.Description = GetDifferenceDescription(difference, mDifferenceDescriptionResolver, true, true);
            }

            foreach (Difference difference in container.DestinationDiffs)
            {
                difference.Description = GetDifferenceDescription(difference, mDifferenceDescriptionResolver, false, true);
            }

            foreach (Conflict conflict in container.ConflictList)
            {
                bool needQualifiedName = !(conflict is EvilTwinConflict) && conflict.AffectsToDifferentDeclarations();

                conflict.Description = GetConflictDescription(conflict, !needQualifiedName);

                conflict.SrcDiff.Description = GetDifferenceDescription(conflict.SrcDiff,
                    mDifferenceDescriptionResolver,
                    true,
                    needQualifiedName);

                conflict.DstDiff.Description = GetDifferenceDescription(conflict.DstDiff,
                    mDifferenceDescriptionResolver,
                    false,
                    needQualifiedName);
            }
        }

        string GetConflictDescription(Conflict conflict, bool needQualifiedName)
        {
            if (!needQualifiedName)
                return ConflictTypeResolver.GetConflictDescription(conflict);

            return ConflictTypeResolver.GetConflictDescription(conflict, mMergeSource.BaseTree);
        }

        /// <summary>
        /// Returns null when BuildMergeSource has not yet created the description resolver.
        /// </summary>
        string GetDifferenceDescription(
            Difference diff,
            DifferenceDescriptionResolver diffDescriptionResolver,
            bool isSrcDiff,
            bool needQualifiedName)
        {
            if (diffDescriptionResolver == null)
                return null;

            return diffDescriptionResolver.GetFullDescription(diff, isSrcDiff, needQualifiedName);
        }

        /// <summary>
        /// Solved conflicts are added to the merge source before recalculating, because the new
        /// MergeResolver is built from that source.
        /// </summary>
        void RecalculateMergeAfterResolveConflicts(Conflict[] conflicts)
        {
            AddSolvedConflicts(conflicts);
            RecalculateMerge();
        }

        void DoUnMatch(Contributor contributor, Declaration source, Declaration destination, long parentId)
        {
            DiffTree contributorDiffTree = GetContributorDiffTree(contributor);
            contributorDiffTree.ManualUnmatch(source, destination, parentId);
        }

        void BuildContributorDiffs(Contributor contributor)
        {
            if (contributor == Contributor.Source)
            {
                BuildSrcDiffs();
                return;
            }

            BuildDstDiffs();
        }

        void AddSolvedConflicts(Conflict[] conflicts)
        {
            mMergeSource.PreviousSolvedConflicts.AddRange(conflicts);
        }

        /// <summary>
        /// The dependent resolver receives this controller. When it returns true, the result tree
        /// and the drawing are not rebuilt here.
        /// </summary>
        void RecalculateMerge()
        {
            CalculateMerge();

            if (mDependentConflictsResolver.
                    ResolveConflictsFromPreviousSolvedConflicts(this))
                return;

            BuildResultTree();

            CalculateDrawingInfo();
        }

        /// <summary>
        /// A null conflict from the exception is ignored.
        /// </summary>
        void RemoveConflictResolution(Conflict currentConflict)
        {
            if (currentConflict == null)
                return;

            currentConflict.SetAsUnsolved();
        }

        /// <summary>
        /// For result name R with progress 2/5 in multi-file mode, the title is "R - [2/5] -
        /// semanticmerge multifile". Without progress it is "R - semanticmerge multifile".
        /// </summary>
        public string GenerateTitle()
        {
            string appNameAndType = "semanticmerge";

            if (mToolInfo.IsMultiFile())
                appNameAndType += " multifile";

            if (string.IsNullOrEmpty(mToolInfo.Progress))
                return string.Format("{0} - {1}", GetResultFileName(), appNameAndType);

            return string.Format(
                "{0} - [{1}] - {2}", GetResultFileName(), mToolInfo.Progress, appNameAndType);
        }

        /// <summary>
        /// A null return means exit needs no confirmation, which applies after an external
        /// resolution or before any merge. Unsolved conflicts take precedence over unsaved changes:
        /// with 3 unsolved, ConflictsToBeResolved is formatted with 3. With none unsolved, only an
        /// unsaved result produces the ChangesToBeSaved message.
        /// </summary>
        public string GetAskForExitMessage()
        {
            if (mbResolvedExternally)
                return null;

            if (mMergeResult == null)
                return null;

            if (NumUnsolvedConflicts == 0 && !mbArePendingChangesToSave)
                return null;

            if (NumUnsolvedConflicts > 0) {
                return String.Format(
                    SemanticLocalization.GetString(
                        SemanticLocalization.Name.ConflictsToBeResolved),
                    NumUnsolvedConflicts);
            }

            return SemanticLocalization.GetString(
                SemanticLocalization.Name.ChangesToBeSaved);
        }

        /// <summary>
        /// A restart is needed when any of the six merge and encoding settings differ or when the
        /// parser runner info differs. Encodings and runner info are compared with == and != as
        /// their types define them.
        /// </summary>
        public bool IsRestartNeededAfterConfigurationChanges(
            SemanticToolInfo newConfiguration)
        {
            return !(mToolInfo.IsAutomatic == newConfiguration.IsAutomatic &&
                   mToolInfo.MergeDeclarations == newConfiguration.MergeDeclarations &&
                   mToolInfo.IncludeFormatChange == newConfiguration.IncludeFormatChange &&
                   mToolInfo.TabSpaces == newConfiguration.TabSpaces &&
                   mToolInfo.DefaultEncoding == newConfiguration.DefaultEncoding &&
                   mToolInfo.UserResultEncoding == newConfiguration.UserResultEncoding)
                    || mToolInfo.ParserRunnerInfo != newConfiguration.ParserRunnerInfo;
        }

        /// <summary>
        /// Counts conflicts resolved by hand, which a restart would discard. Zero gives null (no
        /// prompt); otherwise the count is put into the localized message.
        /// </summary>
        public string GetRestartAskForConfirmationMessage()
        {
            int solvedNotAutomatic =
                mMergeResult.GetSolvedNotAutomaticConflicts().Count;

            if (solvedNotAutomatic <= 0)
                return null;

            return string.Format(
                SemanticLocalization.GetString(
                    SemanticLocalization.Name.PerformManualConflictResolutionAgainAfterRestart),
                solvedNotAutomatic);
        }

        /// <summary>
        /// Null text is ignored. The builder is not created here, so CalculateMergeDrawing or
        /// BuildResultTree must have run. In multi-file mode only the current file's result tree is
        /// replaced, through the controller.
        /// </summary>
        public void SaveResultFileManualEdition(string resultText)
        {
            if (resultText == null)
                return;

            if (mToolInfo.IsMultiFile())
            {
                TreeNode oldResultTree = mMultiFileController.GetResultTree();

                TreeNode updatedResultTree =
                    mResultBuilder.SaveManualEdition(resultText, oldResultTree);

                mMultiFileController.UpdateResultTree(updatedResultTree);
                return;
            }

            mMergeSource.ResultTree = mResultBuilder.SaveManualEdition(resultText, mMergeSource.ResultTree);
        }

        /// <summary>
        /// Clears the pending-save flag, so with no unsolved conflicts GetAskForExitMessage then
        /// returns null.
        /// </summary>
        public void SaveResult()
        {
            if (mResultBuilder == null)
                mResultBuilder = GetResultBuilder();

            mResultBuilder.SaveResult();
            mbArePendingChangesToSave = false;
        }

        /// <summary>
        /// Keeps the multi-file controller's trees in step with the new source before any diff is
        /// built.
        /// </summary>
        void SetMergeSource(SemanticMergeSource mergeSource)
        {
            mMergeSource = mergeSource;

            if (mToolInfo.IsMultiFile())
                mMultiFileController.SetFileTrees(mergeSource.Trees);
        }

        /// <summary>
        /// Always false in single-file mode; otherwise the multi-file controller decides whether
        /// the switch happened.
        /// </summary>
        public bool UpdateFile(string currentFile)
        {
            if (!mToolInfo.IsMultiFile())
                return false;

            return mMultiFileController.UpdateFile(currentFile);
        }
    }
}
