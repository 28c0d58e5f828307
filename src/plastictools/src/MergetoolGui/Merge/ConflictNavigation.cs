namespace MergetoolGui.Merge
{
    /// <summary>
    /// Tracks which conflict is current and which conflicts are still unsolved. mCurrentConflict is
    /// a double that keeps the last position even while no conflict is current. mInConflict decides
    /// whether that position is reported.
    /// </summary>
    public class ConflictNavigation
    {
        public int NumConflicts => mConflicts.Count;

        public int NumNotAutomaticConflicts => mNumNotAutomaticConflicts;
        public int NumNotSolvedConflicts => mUnSolvedConflictsIndexes.Count;

        /// <summary>
        /// Reports -1 whenever mInConflict is false, even though mCurrentConflict still holds a
        /// position. The cast truncates the double.
        /// </summary>
        public int CurrentConflict => mInConflict ? (int)mCurrentConflict : -1;

        public ConflictNavigation()
        {
            mConflicts = new System.Collections.Generic.List<ConflictManagerInfo>();
            mUnSolvedConflictsIndexes = new System.Collections.Generic.List<int>();
            mNumNotAutomaticConflicts = 0;
        }

        /// <summary>
        /// Both lists are kept as given, not copied. SolveConflict and UnsolveConflict therefore
        /// edit the caller's unsolved list.
        /// </summary>
        public void UpdateConflicts(
            System.Collections.Generic.List<ConflictManagerInfo> conflicts,
            System.Collections.Generic.List<int> unSolvedConflictsIndexes)
        {
            mConflicts = conflicts;
            // Clamps the position to the new last conflict. An empty list leaves it at -1, which
            // navigation later clamps back to 0.
            if (mCurrentConflict >= mConflicts.Count)
                mCurrentConflict = mConflicts.Count - 1;

            mUnSolvedConflictsIndexes = unSolvedConflictsIndexes;
            // This count is taken only here. Solving or unsolving conflicts later does not change
            // it.
            mNumNotAutomaticConflicts = unSolvedConflictsIndexes.Count;
        }

        /// <summary>
        /// Removes the current index from the unsolved list. Returns false when the list is null or
        /// empty, or when the index is not listed.
        /// </summary>
        public bool SolveConflict()
        {
            if (mUnSolvedConflictsIndexes == null ||
                mUnSolvedConflictsIndexes.Count == 0)
                return false;

            for (int i = 0; i < mUnSolvedConflictsIndexes.Count; i++)
            {
                if (!mUnSolvedConflictsIndexes[i].Equals(CurrentConflict))
                    continue;

                mUnSolvedConflictsIndexes.RemoveAt(i);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A line inside the current conflict's result range, ends included, is marked directly. If
        /// that conflict was already solved, the result is NoConflict and no other conflict is
        /// searched. Any other line is looked up among all conflicts.
        /// </summary>
        public MarkAsSolvedResult SolveConflict(int lineChanged)
        {
            if (CurrentConflict < 0)
                return SolveIndirectConflict(lineChanged);

            var conflict = mConflicts[CurrentConflict];
            if (conflict.ResultInitialPosition <= lineChanged &&
                !(conflict.ResultEndPosition < lineChanged))
            {
                if (SolveConflict())
                {
                    return MarkAsSolvedResult.Marked;
                }
            }
            else
            {
                return SolveIndirectConflict(lineChanged);
            }

            return MarkAsSolvedResult.NoConflict;
        }

        /// <summary>
        /// Only the first conflict whose result range covers the line is tried. The loop stops
        /// after it whether or not it was marked, and the current index has moved to it either way.
        /// </summary>
        public MarkAsSolvedResult SolveIndirectConflict(int lineChanged)
        {
            ConflictManagerInfo conflict = null;
            for (int i = 0; i < mConflicts.Count; i++)
            {
                conflict = mConflicts[i];
                if (conflict.ResultInitialPosition > lineChanged ||
                    (conflict.ResultEndPosition < lineChanged))
                {
                    continue;
                }

                mCurrentConflict = i;
                if (SolveConflict())
                {
                    return MarkAsSolvedResult.IndirectMarked;
                }
                break;

            }
            return MarkAsSolvedResult.NoConflict;
        }

        public bool UnsolveConflict()
        {
            // Only a conflict that is current and not already listed is added back.
            if (CurrentConflict < 0 || IsCurrentConflictUnSolved() ||
                mUnSolvedConflictsIndexes.Contains(CurrentConflict))
                return false;

            mUnSolvedConflictsIndexes.Add(CurrentConflict);
            // Re-sorting keeps the unsolved indexes ascending after an append.
            mUnSolvedConflictsIndexes.Sort();
            return true;
        }

        public bool IsCurrentConflictUnSolved()
        {
            if (CurrentConflict < 0 || CurrentConflict > mConflicts.Count)
            {
                return false;
            }

            var currentConflict = mConflicts[CurrentConflict];
            if (currentConflict == null)
                return false;

            return IsConflictUnSolved(currentConflict);
        }

        /// <summary>
        /// Only Manual conflicts can count as unsolved. Listed indexes are matched through Equals
        /// on the conflict object.
        /// </summary>
        public bool IsConflictUnSolved(ConflictManagerInfo conflict)
        {
            if (!(conflict.Conflict.Type == Codice.CM.Client.Differences.FileConflictTypes.Manual))
            {
                return false;
            }

            for (int i = 0; i < mUnSolvedConflictsIndexes.Count; i++)
            {
                int unSolvedConflictIndex = mUnSolvedConflictsIndexes[i];
                if (mConflicts[unSolvedConflictIndex].Equals(conflict))
                {
                    return true;
                }
            }

            return false;
        }

        public ConflictManagerInfo FirstConflict()
        {
            if (NumConflicts == 0)
                return null;

            mInConflict = true;
            mCurrentConflict = 0;
            ConflictManagerInfo conflict;
            if (mConflicts.Count > 0)
            {
                conflict = mConflicts[CurrentConflict];
                mVirtualLine = conflict.VirtualInitialPosition;
            }
            else
            {
                conflict = null;
            }

            return conflict;
        }

        /// <summary>
        /// Already on the first conflict, this stays there and returns it again.
        /// </summary>
        public ConflictManagerInfo PreviousConflict()
        {
            if (NumConflicts == 0)
                return null;

            ConflictManagerInfo conflict;
            if (mInConflict)
            {
                conflict = mConflicts[CurrentConflict];
                if (mCurrentConflict > 0)
                    mCurrentConflict--;
            }
            else
            {
                mCurrentConflict = System.Math.Floor(mCurrentConflict);
            }

            mInConflict = true;
            conflict = mConflicts[CurrentConflict];
            mVirtualLine = conflict.VirtualInitialPosition;
            return conflict;
        }

        /// <summary>
        /// Matches by Equals. When no conflict matches, it returns null and leaves the position
        /// untouched.
        /// </summary>
        public ConflictManagerInfo GoToConflict(ConflictManagerInfo conflict)
        {
            ConflictManagerInfo conflictFound = null;
            int foundIndex = -1;
            for (int i = 0; i < mConflicts.Count; i++)
            {
                conflictFound = mConflicts[i];
                if (!conflict.Equals(conflictFound))
                    continue;
                foundIndex = i;
                break;
            }

            if (foundIndex < 0)
                return null;

            mCurrentConflict = foundIndex;
            mInConflict = true;
            mVirtualLine = conflictFound.VirtualInitialPosition;
            return conflictFound;
        }

        /// <summary>
        /// Picks the first Manual conflict by type alone. The unsolved list is not consulted.
        /// </summary>
        public ConflictManagerInfo FirstManualConflict()
        {
            if (NumNotAutomaticConflicts == 0)
                return null;

            for (int i = 0; i < mConflicts.Count; i++)
            {
                ConflictManagerInfo conflict = mConflicts[i];
                if (!conflict.Conflict.Type.Equals(Codice.CM.Client.Differences.FileConflictTypes.Manual))
                    continue;

                mInConflict = true;
                mCurrentConflict = i;
                mVirtualLine = conflict.VirtualInitialPosition;
                return conflict;
            }

            return null;
        }

        /// <summary>
        /// Steps to the nearest earlier Manual conflict; solved state is not checked. If there is
        /// none, it stays on and returns the current conflict. Only when no conflict was current
        /// does it drop out of navigation and return null.
        /// </summary>
        public ConflictManagerInfo PreviousUnsolvedConflict()
        {
            if (NumNotAutomaticConflicts == 0)
                return null;

            ConflictManagerInfo conflict = null;
            if (mInConflict)
            {
                conflict = mConflicts[CurrentConflict];
            }
            else
            {
                mCurrentConflict = System.Math.Ceiling(mCurrentConflict);
            }

            mInConflict = true;
            for (int i = CurrentConflict - 1; i >= 0; i--)
            {
                ConflictManagerInfo candidateConflict = mConflicts[i];
                if (!candidateConflict.Conflict.Type.Equals(Codice.CM.Client.Differences.FileConflictTypes.Manual))
                    continue;

                conflict = candidateConflict;
                mCurrentConflict = i;
                break;
            }

            if (conflict == null)
            {
                mInConflict = false;
                return null;
            }

            mVirtualLine = conflict.VirtualInitialPosition;
            return conflict;
        }

        public ConflictManagerInfo NextUnsolvedConflict()
        {
            if (NumNotAutomaticConflicts == 0)
                return null;

            ConflictManagerInfo conflict = null;
            if (mInConflict)
            {
                conflict = mConflicts[CurrentConflict];
            }
            else
            {
                mCurrentConflict = System.Math.Floor(mCurrentConflict);
            }

            mInConflict = true;
            // With no current conflict, the scan includes the remembered position itself.
            // Otherwise it starts after the current conflict.
            for (int i = conflict == null ? System.Math.Max(CurrentConflict, 0) : CurrentConflict + 1; i < mConflicts.Count; i++)
            {
                ConflictManagerInfo candidateConflict = mConflicts[i];
                if (!candidateConflict.Conflict.Type.Equals(Codice.CM.Client.Differences.FileConflictTypes.Manual))
                    continue;

                conflict = candidateConflict;
                mCurrentConflict = i;
                break;
            }

            if (conflict == null)
            {
                mInConflict = false;
                return null;
            }

            mVirtualLine = conflict.VirtualInitialPosition;
            return conflict;
        }

        /// <summary>
        /// On the last conflict, this stays there and returns it again.
        /// </summary>
        public ConflictManagerInfo NextConflict()
        {
            if (NumConflicts == 0)
                return null;

            ConflictManagerInfo conflict;
            if (mInConflict)
            {
                conflict = mConflicts[CurrentConflict];
                if (mCurrentConflict < mConflicts.Count - 1)
                    mCurrentConflict++;
            }
            else
            {
                mCurrentConflict = System.Math.Ceiling(mCurrentConflict);
            }

            mInConflict = true;
            conflict = mConflicts[CurrentConflict];
            mVirtualLine = conflict.VirtualInitialPosition;
            return conflict;
        }

        public ConflictManagerInfo LastConflict()
        {
            if (NumConflicts == 0)
                return null;

            ConflictManagerInfo conflict;
            if (mInConflict)
            {
                conflict = mConflicts[CurrentConflict];
            }

            mInConflict = true;
            mCurrentConflict = mConflicts.Count - 1;

            conflict = mConflicts[CurrentConflict];
            mVirtualLine = conflict.VirtualInitialPosition;
            return conflict;
        }

        public ConflictManagerInfo GetCurrentConflict()
        {
            if (!mInConflict)
                return null;

            var conflict = mConflicts[CurrentConflict];
            return conflict;
        }

        public ConflictManagerInfo ConflictOfVirtualLine(int virtualLine)
        {
            if (mConflicts == null || mConflicts.Count == 0)
            {
                return null;
            }

            ConflictManagerInfo manager = null;
            // Saved so a miss can restore the previous position.
            int currentConflictTemporal = CurrentConflict;
            double currentConflictValue = mCurrentConflict;
            // Repeating the last resolved line reuses the current conflict without scanning.
            if (virtualLine == mVirtualLine)
            {
                if (mInConflict)
                {
                    return mConflicts[CurrentConflict];
                }
                return null;
            }
            bool isForward;
            if (virtualLine > mVirtualLine)
            {
                isForward = true;
            }
            else
            {
                isForward = false;
            }

            if (isForward)
            {
                // A -1 position, left by an empty update, is clamped to 0 before indexing.
                if (mCurrentConflict >= 0)
                {
                    mCurrentConflict = System.Math.Floor(mCurrentConflict);
                }
                else
                {
                    mCurrentConflict = 0;
                }
            }
            else
            {
                if (mCurrentConflict <= mConflicts.Count - 1)
                {
                    mCurrentConflict = System.Math.Ceiling(mCurrentConflict);
                }
                else
                {
                    mCurrentConflict = mConflicts.Count - 1;
                }
            }
            mInConflict = true;

            manager = mConflicts[CurrentConflict];
            bool isConflict = true;
            if (manager.VirtualInitialPosition <= virtualLine
                && !(virtualLine > manager.VirtualEndPosition))
            {
                isConflict = false;
            }
            while (isConflict)
            {
                if (isForward)
                {
                    if (manager.VirtualInitialPosition > virtualLine)
                    {
                        manager = null;
                        break;
                    }
                    mCurrentConflict++;
                    if (mCurrentConflict > mConflicts.Count - 1)
                    {
                        manager = null;
                        break;
                    }
                }
                else
                {
                    if (manager.VirtualInitialPosition < virtualLine)
                    {
                        manager = null;
                        break;
                    }
                    mCurrentConflict--;
                    if (mCurrentConflict < 0)
                    {
                        manager = null;
                        break;
                    }
                }
                manager = mConflicts[CurrentConflict];
                if (manager.VirtualInitialPosition <= virtualLine
                    && !(virtualLine > manager.VirtualEndPosition))
                {
                    isConflict = false;
                }
            }

            if (manager == null)
            {
                // A miss while no conflict was current restores the old position and returns null.
                // A miss while on a conflict returns that previous conflict instead.
                if (currentConflictTemporal < 0)
                {
                    mCurrentConflict = currentConflictValue;
                    mInConflict = false;
                    return null;
                }
                mCurrentConflict = currentConflictTemporal;
                manager = mConflicts[currentConflictTemporal];
            }
            else
            {
                // Only a hit records the line, so later direction checks compare against the last
                // line that matched.
                mVirtualLine = virtualLine;
            }

            mInConflict = true;
            return manager;
        }

        /// <summary>
        /// Last virtual line navigated to or resolved. ConflictOfVirtualLine uses it to choose the
        /// scan direction.
        /// </summary>
        private int mVirtualLine = 0;
        private double mCurrentConflict = 0;

        private bool mInConflict = false;

        private int mNumNotAutomaticConflicts;

        private System.Collections.Generic.List<int>
            mUnSolvedConflictsIndexes;

        private System.Collections.Generic.List<ConflictManagerInfo>
            mConflicts;
    }
}
