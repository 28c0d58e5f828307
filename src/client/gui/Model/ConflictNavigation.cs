/*
 * Keeps a cursor over an ordered list of conflict containers and moves it on request: to the
 * first, previous, next or last entry, to the nearest container with unresolved conflicts, or to
 * the container whose declaration range holds a given line. UpdateConflicts supplies the list, the
 * three-way line mapping and the result tree that the range helpers need; until it runs, every
 * query treats the list as empty. The cursor starts at -1, meaning nothing selected, and each move
 * returns the container it lands on or null.
 */
using System;
using System.Collections.Generic;

using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui.Model.Sync;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.Tree;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class ConflictNavigation
    {
        /// <summary>
        /// One-based for display: internal index 0 shows as 1, and the unselected value -1 shows as
        /// 0.
        /// </summary>
        public int CurrentConflictIndex
        {
            get { return mCurrentConflictIndex + 1; }
        }

        public int GetNumConflicts()
        {
            if (!HasConflicts())
                return 0;

            return mConflicts.Count;
        }

        /// <summary>
        /// Ranges come from the first conflict of the container only, so the container needs at
        /// least one conflict.
        /// </summary>
        public ContributorDeclarationRanges GetDeclarationRangeForContributors(ConflictContainer conflict)
        {
            return DeclarationRangesCalculatorByConflict.GetContributorDeclarationRanges(conflict.ConflictList[0], mMapping);
        }

        public ResultDeclarationRange GetDeclarationRangeForResult(ConflictContainer conflict)
        {
            return DeclarationRangesCalculatorByConflict.GetResultDeclarationRange(conflict.ConflictList[0], mResultTree);
        }

        public CurrentConflictContributorDeclarationRanges GetCurrentConflictDeclarationRangeForContributors(
            ConflictContainer conflict)
        {
            return CurrentConflictContributorDeclarationRangesCalculator.GetContributorDeclarationRanges(
                conflict.ConflictList[0],
                mMapping);
        }

        /// <summary>
        /// Moves to the container that holds this exact conflict; returns true only if the cursor
        /// actually moved, and false if the conflict is absent or its container is already current.
        /// </summary>
        public bool SetCurrentConflict(Conflict conflict)
        {
            if (!HasConflicts())
                return false;

            for (int i = 0; i < mConflicts.Count; i++)
            {
                if (mConflicts[i].ConflictList.IndexOf(conflict) == -1)
                    continue;

                bool hasChanged = mCurrentConflictIndex != i;
                mCurrentConflictIndex = i;
                return hasChanged;
            }

            return false;
        }

        public bool SetCurrentConflictFromContributors(Contributor contributor, int line)
        {
            if (!HasConflicts())
                return false;

            bool hasChanged = false;

            for (int i = 0; i < mConflicts.Count; i++)
            {
                var range = GetDeclarationRangeForContributor(mConflicts[i], contributor);
                if (line > range.StartLine && line <= range.EndLine)
                {
                    hasChanged = mCurrentConflictIndex != i;
                    mCurrentConflictIndex = i;
                }
            }

            return hasChanged;
        }

        public bool SetCurrentConflictFromResult(int line)
        {
            if (!HasConflicts())
                return false;

            bool hasChanged = false;

            for (int i = 0; i < mConflicts.Count; i++)
            {
                var range = GetDeclarationRangeForResult(mConflicts[i]);
                if (range == null)
                    continue;

                if (line > range.Range.StartLine && line <= range.Range.EndLine)
                {
                    hasChanged = mCurrentConflictIndex != i;
                    mCurrentConflictIndex = i;
                }
            }

            return hasChanged;
        }

        public void UpdateConflicts(List<ConflictContainer> conflicts, ThreeWayVirtualLinesMapping mapping, TreeNode resultTree)
        {
            mConflicts = conflicts;
            // Clamps the cursor into the new list: a cursor at 5 with a new list of 3 moves to 2,
            // and an empty list sets it to -1, the unselected state.
            mCurrentConflictIndex = Math.Min(mCurrentConflictIndex, mConflicts.Count - 1);
            mMapping = mapping;
            mResultTree = resultTree;
        }

        /// <summary>
        /// Returns null only when there are no conflicts, because GetConflictToSelect otherwise
        /// falls back to the current index or 0.
        /// </summary>
        public ConflictContainer SelectConflict()
        {
            int newConflictIndex = GetConflictToSelect();
            if (newConflictIndex < 0)
                return null;

            mCurrentConflictIndex = newConflictIndex;
            return GetCurrentConflict();
        }

        public ConflictContainer FirstConflict()
        {
            if (!HasConflicts())
                return null;

            mCurrentConflictIndex = 0;
            return GetCurrentConflict();
        }

        public ConflictContainer PreviousConflict()
        {
            if (!HasConflicts())
                return null;

            // A cursor of -1 is left as is here and then raised to 0 by the clamp below, so moving
            // back from no selection lands on the first container.
            if (mCurrentConflictIndex > 0)
                mCurrentConflictIndex--;

            // stay with the first item
            if (mCurrentConflictIndex < 0)
                mCurrentConflictIndex = 0;

            return GetCurrentConflict();
        }

        public ConflictContainer NextConflict()
        {
            if (!HasConflicts())
                return null;

            // At the last container the cursor stays put and the same container is returned again.
            if (mCurrentConflictIndex < GetNumConflicts() - 1)
                mCurrentConflictIndex++;

            return GetCurrentConflict();
        }

        public ConflictContainer LastConflict()
        {
            if (!HasConflicts())
                return null;

            mCurrentConflictIndex = GetNumConflicts() - 1;
            return GetCurrentConflict();
        }

        public ConflictContainer PreviousUnsolvedConflict()
        {
            if (!HasConflicts())
                return null;

            // Searches strictly before the cursor; null is returned when nothing earlier is
            // unresolved, and the cursor stays where it was.
            int pendingConflictIndex = GetFirstUnsolvedConflictFromIndexReverse(mCurrentConflictIndex);
            if (pendingConflictIndex == mCurrentConflictIndex
                || pendingConflictIndex == IDX_INITIAL_CONFLICT_INDEX)
                return null;

            mCurrentConflictIndex = pendingConflictIndex;
            return GetCurrentConflict();
        }

        public ConflictContainer NextUnsolvedConflict()
        {
            if (!HasConflicts())
                return null;

            // Searches strictly after the cursor, so from -1 the search starts at 0. Null means
            // nothing later is unresolved, and the cursor does not move.
            int pendingConflictIndex = GetFirstUnsolvedConflictFromIndex(mCurrentConflictIndex + 1);
            if (pendingConflictIndex == mCurrentConflictIndex
                || pendingConflictIndex == IDX_INITIAL_CONFLICT_INDEX)
                return null;

            mCurrentConflictIndex = pendingConflictIndex;
            return GetCurrentConflict();
        }

        public ConflictContainer GetCurrentConflict()
        {
            if (mCurrentConflictIndex < 0)
                return null;

            if (mCurrentConflictIndex >= mConflicts.Count)
                return null;

            return mConflicts[mCurrentConflictIndex];
        }

        DeclarationRange GetDeclarationRangeForContributor(ConflictContainer conflict, Contributor contributor)
        {
            return DeclarationRangesCalculatorByConflict.GetContributorDeclarationRange(
                conflict.ConflictList[0], mMapping, contributor);
        }

        /// <summary>
        /// Prefers an unresolved container at or after the cursor, then one before it, then the
        /// cursor itself, then 0. With five containers, only index 1 unresolved and the cursor at
        /// 2, the forward search finds nothing and the backward search returns 1; with nothing
        /// unresolved the cursor stays at 2, and with no selection yet the result is 0.
        /// </summary>
        int GetConflictToSelect()
        {
            if (!HasConflicts())
                return -1;

            int conflictIndex = mCurrentConflictIndex != IDX_INITIAL_CONFLICT_INDEX ?
                GetFirstUnsolvedConflictFromIndex(mCurrentConflictIndex) :
                GetFirstUnsolvedConflictFromIndex(0);

            if ((conflictIndex == IDX_INITIAL_CONFLICT_INDEX)
                && mCurrentConflictIndex != IDX_INITIAL_CONFLICT_INDEX)
                conflictIndex = GetFirstUnsolvedConflictFromIndexReverse(mCurrentConflictIndex);

            if (conflictIndex != IDX_INITIAL_CONFLICT_INDEX)
                return conflictIndex;

            if (mCurrentConflictIndex != IDX_INITIAL_CONFLICT_INDEX)
                return mCurrentConflictIndex;

            return 0;
        }

        /// <summary>
        /// Includes the start index itself; -1 doubles as the not-found result.
        /// </summary>
        int GetFirstUnsolvedConflictFromIndex(int itemIndexFrom)
        {
            for (int i = itemIndexFrom; i < mConflicts.Count; i++)
            {
                if (mConflicts[i].HasUnsolvedConflicts())
                    return i;
            }

            return IDX_INITIAL_CONFLICT_INDEX;
        }

        /// <summary>
        /// Excludes the start index, checking from the one before it down to 0.
        /// </summary>
        int GetFirstUnsolvedConflictFromIndexReverse(int itemIndexFrom)
        {
            for (int i = itemIndexFrom - 1; i >= 0; i--)
            {
                if (mConflicts[i].HasUnsolvedConflicts())
                    return i;
            }

            return IDX_INITIAL_CONFLICT_INDEX;
        }

        bool HasConflicts()
        {
            if (mConflicts == null)
                return false;

            return mConflicts.Count > 0;
        }

        /// <summary>
        /// Serves both as the unselected cursor value and as the not-found result of the searches.
        /// </summary>
        const int IDX_INITIAL_CONFLICT_INDEX = -1;

        int mCurrentConflictIndex = IDX_INITIAL_CONFLICT_INDEX;

        TreeNode mResultTree;
        ThreeWayVirtualLinesMapping mMapping;
        List<ConflictContainer> mConflicts;
    }
}
