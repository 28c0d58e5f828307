/*
 * Resolves a semantic merge using keep-source or keep-destination choices from an
 * AutomaticConflictConfigurator, then writes the merged file. ResolveConflicts() parses the
 * contributors, computes a first merge, writes the conflicts report from that first result when a
 * report file is set, then runs the resolution loop and saves. The loop records each handled
 * conflict in the merge source's PreviousSolvedConflicts. After each resolved conflict it
 * recomputes the whole merge with a new MergeResolver and rebuilds the queue from the new result.
 * The result file is written only when no unsolved conflicts remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using log4net;

using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui
{
    public class InteractiveConflictsResolver
    {
        public InteractiveConflictsResolver(
            AutomaticConflictConfigurator conflictConfigurator,
            SemanticToolInfo toolInfo,
            IAutomatic3WayMergeExecutor automatic3WayMergeExecutor)
        {
            mConfigurator = conflictConfigurator;
            mToolInfo = toolInfo;
            mAutomatic3WayMergeExecutor = automatic3WayMergeExecutor;
        }

        /// <summary>
        /// The parser is disposed only after the loop and the save finish, so every MergeResolver
        /// created in the loop works on the same merge source built with it.
        /// </summary>
        public void ResolveConflicts()
        {
            IParser parser = ParserUtils.InitParser(mToolInfo.FileLanguage);
            try
            {
                SemanticMergeSource mergeSource =
                    new SemanticMergeSource(
                        ItemContributorsAdapter.AdaptToModel(mToolInfo.ItemContributors),
                        parser);

                MergeResolver resolver = new MergeResolver(
                    mergeSource,
                    mToolInfo.MergeDeclarations,
                    mToolInfo.TextSettings,
                    FormatterFactory.GetFormatter(mToolInfo.FileLanguage),
                    mAutomatic3WayMergeExecutor);

                SemanticMergeResult mergeResult = resolver.CalculateMerge();

                // We generate conflict report before to obtain semantic conflicts
                if (mToolInfo.ConflictsReportFile != null)
                    PrintConflictsReport(mToolInfo, mergeResult);

                mergeResult = ResolveConflicts(mergeSource, mergeResult);
                if (mergeResult == null)
                    return;

                // Only the first contributor's ResultFile is written.
                SaveResult(mergeSource, mergeResult, mToolInfo.ItemContributors[0].ResultFile);
            }
            finally
            {
                ParserUtils.DisposeParser(parser);
            }
        }

        /// <summary>
        /// Returns the latest recomputed merge result, or the input unchanged when nothing is
        /// unsolved.
        /// </summary>
        public SemanticMergeResult ResolveConflicts(SemanticMergeSource mergeSource, SemanticMergeResult mergeResult)
        {
            int numResolve = 0;
            int failedAttempts = 0;

            int unsolvedConflicts = mergeResult.GetUnsolvedConflicts().Count;
            mLog.DebugFormat("Unsolved conflicts: {0} {1}", unsolvedConflicts, Environment.NewLine);

            if (unsolvedConflicts == 0)
                return mergeResult;

            Queue conflictsQueue = GenerateConflictsQueue(mergeResult);

            while (conflictsQueue.Count > 0)
            {
                Conflict conflict = conflictsQueue.Dequeue() as Conflict;

                // A conflict the configuration cannot handle goes to the back of the queue. While
                // nothing succeeds the queue length stays the same, so when consecutive failures
                // reach it (e.g. 3 failures with 3 queued), every queued conflict has been tried
                // without progress and the loop stops.
                if (!ResolveConflict(conflict))
                {
                    conflictsQueue.Enqueue(conflict);
                    if (++failedAttempts >= conflictsQueue.Count)
                        break;
                    continue;
                }

                mLog.DebugFormat("Resolve conflict {0} {1} {2}", ++numResolve, conflict.GetType(), Environment.NewLine);

                // The conflict is recorded once in the merge source that every later MergeResolver
                // receives.
                if (!mergeSource.PreviousSolvedConflicts.Contains(conflict))
                {
                    mergeSource.PreviousSolvedConflicts.Add(conflict);
                }

                if (!conflict.IsResolved())
                {
                    // Conflict not solved by any criteria.
                    continue;
                }

                try
                {
                    MergeResolver resolver = new MergeResolver(
                        mergeSource,
                        mToolInfo.MergeDeclarations,
                        mToolInfo.TextSettings,
                        FormatterFactory.GetFormatter(mToolInfo.FileLanguage),
                        mAutomatic3WayMergeExecutor);

                    mergeResult = resolver.CalculateMerge();
                }
                catch (SmConflictCannotBeResolvedException)
                {
                    conflictsQueue.Enqueue(conflict);
                    mergeSource.PreviousSolvedConflicts.RemoveAt(mergeSource.PreviousSolvedConflicts.Count - 1);
                    mLog.DebugFormat("Conflict cannot be resolved, enqueue. {0}", Environment.NewLine);
                    numResolve--;
                    if (++failedAttempts >= conflictsQueue.Count)
                        break;
                    continue;
                }

                // After a successful recompute the queue is rebuilt from the new result's unsolved
                // conflicts and the failure count restarts, because the new merge can change which
                // conflicts remain.
                conflictsQueue = GenerateConflictsQueue(mergeResult);
                failedAttempts = 0;
            }

            return mergeResult;
        }

        public void SaveResult(
            SemanticMergeSource mergeSource,
            SemanticMergeResult mergeResult,
            string resultFile)
        {
            // If any conflict is still unsolved, an error is logged and no file is written.
            int unsolvedConflicts = mergeResult.GetUnsolvedConflicts().Count;

            if (unsolvedConflicts > 0)
            {
                mLog.ErrorFormat("Merge failed. There are still unsolved conflicts. {0}", Environment.NewLine);
                return;
            }

            // The merge operations are applied from the source tree into the result tree before
            // its text is written.
            ResultTreeBuilder.ApplyOperationsToApply(
                mergeSource.SrcTree,
                mergeSource.ResultTree,
                mergeResult.OperationsToApply,
                mergeResult.ModifiedModified,
                mToolInfo.TextSettings.TabSpaces);

            FileWriter.WriteFile(GetResultText(mergeSource.ResultTree), resultFile);
        }

        /// <summary>
        /// Returns an empty queue for a null result or one with no conflicts; otherwise it holds
        /// the unsolved conflicts in GetUnsolvedConflicts order. The non-generic Queue stores
        /// objects, which is why dequeued items are cast back to Conflict.
        /// </summary>
        Queue GenerateConflictsQueue(SemanticMergeResult mergeResult)
        {
            Queue conflictsQueue = new Queue();
            if (mergeResult == null || mergeResult.Conflicts.Count == 0)
                return conflictsQueue;

            IList<Conflict> unsolvedConflicts = mergeResult.GetUnsolvedConflicts();
            if (unsolvedConflicts.Count == 0)
                return conflictsQueue;

            foreach (Conflict conflict in unsolvedConflicts)
            {
                conflictsQueue.Enqueue(conflict);
            }

            return conflictsQueue;
        }

        bool ResolveConflict(Conflict conflict)
        {
            return TryConfiguredResolution(conflict);
        }

        /// <summary>
        /// Only the KeepSource and KeepDestination configurations resolve anything. Any other
        /// resolution type returns false, and the caller then requeues the conflict.
        /// </summary>
        bool TryConfiguredResolution(Conflict conflict)
        {
            MergeContributorType resolutionType = mConfigurator.GetResolutionType(conflict);

            if (resolutionType == MergeContributorType.KeepSource)
            {
                KeepSource(conflict);
                return true;
            }

            if (resolutionType == MergeContributorType.KeepDestination)
            {
                KeepDestination(conflict);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Modified-modified conflicts are resolved by merging in the source declaration's text;
        /// any other conflict is cast to IKeepSrcDstResolution.
        /// </summary>
        void KeepSource(Conflict conflict)
        {
            if (conflict is ModifiedModifiedConflict)
            {
                (conflict as IMergeResolution).Merge(
                    conflict.SrcDiff.Declaration.GetTextForMergeResolution());
                return;
            }

            (conflict as IKeepSrcDstResolution).KeepSource();
        }

        /// <summary>
        /// Mirrors KeepSource using the destination declaration's text or KeepDestination.
        /// </summary>
        void KeepDestination(Conflict conflict)
        {
            if (conflict is ModifiedModifiedConflict)
            {
                (conflict as IMergeResolution).Merge(
                    conflict.DstDiff.Declaration.GetTextForMergeResolution());
                return;
            }

            (conflict as IKeepSrcDstResolution).KeepDestination();
        }

        void PrintConflictsReport(SemanticToolInfo toolInfo, SemanticMergeResult mergeResult)
        {
            ConflictsReportPrinter printer = new ConflictsReportPrinter(toolInfo, mAutomatic3WayMergeExecutor);
            printer.Print(mergeResult);
        }

        string GetResultText(TreeNode resultTree)
        {
            // A null result tree yields an empty file.
            if (resultTree == null)
                return string.Empty;

            return resultTree.GetFullText();
        }

        /// <summary>
        /// Shared by all instances and used for the debug and error messages of the resolution loop
        /// and the save.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("SemanticMerge");

        SemanticToolInfo mToolInfo;
        IAutomatic3WayMergeExecutor mAutomatic3WayMergeExecutor;
        AutomaticConflictConfigurator mConfigurator;
    }
}
