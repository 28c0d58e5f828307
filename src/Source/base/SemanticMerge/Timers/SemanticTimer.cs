/*
 * Collects elapsed time and call counts per merge phase in one process-wide instance reached
 * through Get. StartTimer and StopTimer key a lazily created stopwatch by enum value. Both do
 * nothing unless info logging is enabled, so stats exist only when they would be printed.
 * PrintStats writes every recorded phase except textbox initialization as an indented tree with
 * two subtotals, and PrintTextboxStats reports that one phase alone. Each Start needs a matching
 * Stop, since only Stop halts the stopwatch and counts the interval.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Diagnostics;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class SemanticTimer
    {
        public static SemanticTimer Get()
        {
            // The instance is created on first use and returned on every later call.
            if (mInstance == null)
                mInstance = new SemanticTimer();
            return mInstance;
        }

        public void StartTimer(Type timer)
        {
            if (!mLog.IsInfoEnabled())
                return;

            TimerData timerData = GetTimer(timer);
            // Stopwatch.Start resumes accumulating, so repeated start/stop pairs add their
            // durations into one total.
            timerData.Time.Start();
        }

        public void StopTimer(Type timer)
        {
            if (!mLog.IsInfoEnabled())
                return;

            TimerData timerData = GetTimer(timer);
            // Count records completed intervals and is shown in parentheses beside the time.
            timerData.Count++;
            timerData.Time.Stop();
        }

        public void PrintStats()
        {
            mLog.InfoFormat(GetStats());
        }

        public void PrintTextboxStats()
        {
            mLog.InfoFormat(GetTextboxStats());
        }

        TimerData GetTimer(Type timer)
        {
            // The lock guards only the dictionary; the returned TimerData is used after the lock
            // is released.
            lock (mLock)
            {
                TimerData timerData;
                // Missing entries are created here, so a phase appears in the stats once it has
                // been started.
                if (!mValues.TryGetValue(timer, out timerData))
                {
                    timerData = new TimerData();
                    mValues[timer] = timerData;
                }
                return timerData;
            }
        }

        bool TryGetTimer(Type timer, out TimerData data)
        {
            lock (mLock)
            {
                return mValues.TryGetValue(timer, out data);
            }
        }

        string GetStats()
        {
            StringBuilder result = new StringBuilder();
            TimerData data;

            long sum2 = 0;
            long sum3 = 0;

            foreach(Type type in GetStatsTypes())
            {
                // Phases that were never timed are skipped, so the report lists only those that
                // ran.
                if (!TryGetTimer(type, out data))
                    continue;

                result.AppendLine();

                string indentation = GetIndentation(type);
                // Indentation doubles as the level: two tabs feed SUM2 and three tabs feed SUM3,
                // so the report adds up each nested level.
                if (indentation == "\t\t")
                    sum2 += data.Time.ElapsedMilliseconds;

                if (indentation == "\t\t\t")
                    sum3 += data.Time.ElapsedMilliseconds;

                result.AppendFormat(
                    "{0}{1}: {2}ms ({3})", 
                    indentation, type.ToString(),
                    data.Time.ElapsedMilliseconds, data.Count);
            }

            // Both sums follow the last entry on the same line, each preceded by two tabs and a
            // space.
            result.AppendFormat("\t\t SUM2: {0}ms", sum2);
            result.AppendFormat("\t\t SUM3: {0}ms", sum3);
            result.AppendLine();
            return result.ToString();
        }

        string GetTextboxStats()
        {
            TimerData data;
            Type type = Type.TextboxInitialization;
            // Returns an empty string when textbox initialization was never timed, for instance
            // when info logging is off.
            if (!TryGetTimer(type, out data))
                return string.Empty;

            return string.Format(
                "{0}: {1}ms ({2})",
                type.ToString(),
                data.Time.ElapsedMilliseconds, data.Count);
        }

        /// <summary>
        /// Enum.GetValues returns members in value order, which is the declaration order below, so
        /// the report follows that order. Textbox initialization is removed because it has its own
        /// report.
        /// </summary>
        List<Type> GetStatsTypes()
        {
            List<Type> types = new List<Type>((Type[])Enum.GetValues(typeof(Type)));
            types.Remove(Type.TextboxInitialization);
            return types;
        }

        string GetIndentation(Type type)
        {
            // Levels are tested in the order one, two, three; a phase that matches none gets no
            // indentation.
            if (IsSubLevelOne(type))
                return "\t";

            if (IsSubLevelTwo(type))
                return "\t\t";

            if (IsSubLevelThree(type))
                return "\t\t\t";

            return string.Empty;
        }

        bool IsSubLevelOne(Type type)
        {
            switch(type)
            {
                case Type.External_ParserRunnerInitialization:
                case Type.External_ObtainDescriptor:
                case Type.RoslynCS_BuildSyntaxTrees:
                case Type.RoslynVB_BuildSyntaxTrees:
                case Type.NRefactoryCS_BuildSyntaxTrees:
                case Type.CParserC_BuildSyntaxTrees:
                case Type.External_BuildPlasticTrees:
                case Type.JDT_BuildPlasticTrees:
                case Type.RearrangeViewInitialization:
                case Type.ControllerInitialization:
                    return true;
                default:
                    return false;
            }
        }

        bool IsSubLevelTwo(Type type)
        {
            switch (type)
            {
                case Type.RoslynCS_BuildPlasticTrees:
                case Type.RoslynVB_BuildPlasticTrees:
                case Type.NRefactoryCS_BuildPlasticTrees:
                case Type.InitializeVariables:
                case Type.BuildSrcDiffs:
                case Type.BuildDstDiffs:
                case Type.CalculateMerge:
                case Type.BuildResultTree:
                case Type.RoslynFormatter_CreateCustomWorkspace:
                case Type.TextComparer_CompareIgnoreFormat:
                case Type.RepaintAll:
                    return true;
                default:
                    return false;
            }
        }

        bool IsSubLevelThree(Type type)
        {
            // Level three is the default. It covers every phase except the four top-level ones
            // listed here and those in levels one and two, so MergeTree_FindMerge and
            // CDT_BuildPlasticTrees both get three tabs.
            switch (type)
            {
                case Type.BuildMergeSource:
                case Type.LoadWindowSettings:
                case Type.SaveWindowSettings:
                case Type.SemanticWindowInitialization:
                    return false;
                default:
                    if (IsSubLevelOne(type))
                        return false;

                    if (IsSubLevelTwo(type))
                        return false;

                    return true;
            }
        }

        internal class TimerData
        {
            /// <summary>
            /// Accumulated elapsed time for a phase across all its intervals.
            /// </summary>
            internal Stopwatch Time = new Stopwatch();
            internal int Count = 0;
        }

        /// <summary>
        /// The extra indentation of members here does not drive the report; the switches in
        /// GetIndentation decide each level.
        /// </summary>
        public enum Type
        {
            BuildMergeSource,
            External_ParserRunnerInitialization,
            External_ObtainDescriptor,
            RoslynCS_BuildSyntaxTrees,
            RoslynVB_BuildSyntaxTrees,
            NRefactoryCS_BuildSyntaxTrees,
            CParserC_BuildSyntaxTrees,
            External_BuildPlasticTrees,
                RoslynCS_BuildPlasticTrees,
                RoslynVB_BuildPlasticTrees,
                NRefactoryCS_BuildPlasticTrees,
                JDT_BuildPlasticTrees,
                CDT_BuildPlasticTrees,
                PHPParser_BuildPlasticTrees,

            LoadWindowSettings,
            SaveWindowSettings,
            SemanticWindowInitialization,
            RearrangeViewInitialization,
            ControllerInitialization,

            InitializeVariables,
            BuildSrcDiffs,
                MergeTree_GetSrcDiffs,
            BuildDstDiffs,
                MergeTree_GetDstDiffs,
                CalculateMerge,
                    MergeTree_FindMerge,
                        MergeTree_FixPositions,

                        DiffTree_IdDiffNodes,
                        DiffTree_TextDiffNodes,
                            TextDiffNode_ManualMatches,
                            TextDiffNode_FindEqualNodes,

                            TextDiffNode_FindOnlyRenamedNodes,
                            TextDiffNode_FindModifiedNodes,
                            TextDiffNode_FindRenamedNodes,

                        DiffTree_FindMovesOutOfScope,
                        DiffTree_FindBestSameNameNodes,

                        DiffNode_FindPositionMoves,
                        BestMatchingSearcher_GetBestMatchingNode,
                        NodeModificationMeasurer_CountWords,

            BuildResultTree,
                RoslynFormatter_CreateCustomWorkspace,
                TextComparer_CompareIgnoreFormat,

            RepaintAll,
            TextboxInitialization
        }

        private object mLock = new object();
        /// <summary>
        /// Holds one entry per phase that has been started.
        /// </summary>
        private Dictionary<Type, TimerData> mValues = new Dictionary<Type, TimerData>();
        private static SemanticTimer mInstance;

        private static readonly ILog mLog = LogManager.GetLogger("SemanticMerge");
    }
}
