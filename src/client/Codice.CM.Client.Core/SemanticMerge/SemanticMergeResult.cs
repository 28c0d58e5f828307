/*
 * Holds every outcome of a semantic merge as separate lists. There is one list per conflict kind,
 * plus delete/delete warnings, operations to apply, applied and discarded, and add and move
 * dependencies. Every list is created empty and readonly and is handed out by reference, so
 * callers such as MergeResolver fill it by editing the returned list. The aggregate properties and
 * queries build a new list on each call from these, in a fixed order, so editing their output
 * leaves the stored lists alone. Whether a conflict is solved is read from the conflict itself
 * through IsResolved.
 */
using System;
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    public class SemanticMergeResult
    {
        #region Conflict list properties

        /// <summary>
        /// Each getter returns the live list, not a copy. MergeResolver.IncludeSolvedConflict adds
        /// to and replaces entries in these lists.
        /// </summary>
        public List<Conflict> EvilTwins
        {
            get { return mEvilTwins; }
        }

        public List<Conflict> AddedMoved
        {
            get { return mAddedMoved; }
        }

        public List<Conflict> AddedDeleted
        {
            get { return mAddedDeleted; }
        }

        public List<Conflict> ModifiedModified
        {
            get { return mModifiedModified; }
        }

        public List<Conflict> ModifiedDeleted 
        {
            get { return mModifiedDeleted; }
        }

        public List<Conflict> MovedAdded
        {
            get { return mMovedAdded; } 
        }

        public List<Conflict> MovedDeleted
        {
            get { return mMovedDeleted; }
        }

        public List<Conflict> DivergentMoved
        {
            get { return mDivergentMoved; }
        }

        public List<Conflict> CycleMoved
        {
            get { return mCycleMoved; }
        }

        public List<Conflict> MovedEvilTwins
        {
            get { return mMovedEvilTwins; }
        }

        public List<Conflict> DeletedAdded
        {
            get { return mDeletedAdded; }
        }

        public List<Conflict> DeletedModified
        {
            get { return mDeletedModified; }
        }

        public List<Conflict> DeletedMoved
        {
            get { return mDeletedMoved; }
        }

        public List<Conflict> DeletedMovedSource
        {
            get { return mDeletedMovedSource; }
        }

        public List<Conflict> MovedSourceDeleted
        {
            get { return mMovedSourceDeleted; }
        }

        /// <summary>
        /// Warnings are kept apart and are not part of Conflicts, so they never count toward
        /// HasConflicts or the solved/unsolved queries.
        /// </summary>
        public List<DeleteDeleteWarning> DeletedDeletedWarning
        {
            get { return mDeletedDeletedWarning; }
        }

        #endregion

        #region Operation diff list properties

        public List<Difference> AddsToApply
        {
            get { return mAddsToApply; }
        }

        public List<Difference> DeletesToApply
        {
            get { return mDeletesToApply; }
        }

        public List<Difference> MovesToApply
        {
            get { return mMovesToApply; }
        }

        public List<Difference> ModifiesToApply
        {
            get { return mModifiesToApply; }
        }

        public List<Difference> DiscardedAdded
        {
            get { return mDiscardedAdded; }
        }

        public List<Difference> DiscardedModified
        {
            get { return mDiscardedModified; }
        }

        public List<Difference> DiscardedMoved
        {
            get { return mDiscardedMoved; }
        }

        public List<Difference> DiscardedDeleted
        {
            get { return mDiscardedDeleted; }
        }

        /// <summary>
        /// The two dependency lists belong to no aggregate below; MergeResolver fills them from the
        /// destination tree builder.
        /// </summary>
        public List<Difference> AddDependencies
        {
            get { return mAddDependencies; }
        }

        public List<Difference> MoveDependencies
        {
            get { return mMoveDependencies; }
        }

        public List<Difference> AddsApplied
        {
            get { return mAddsApplied; }
        }

        public List<Difference> DeletesApplied
        {
            get { return mDeletesApplied; }
        }

        public List<Difference> MovesApplied
        {
            get { return mMovesApplied; }
        }

        public List<Difference> ModifiesApplied
        {
            get { return mModifiesApplied; }
        }

        public List<Conflict> Conflicts
        {
            get
            {
                // Concatenates all fifteen conflict lists in this order, which differs from the
                // property order: ModifiedDeleted comes before ModifiedModified.
                List<Conflict> conflicts = new List<Conflict>();
                AddConflicts(mEvilTwins, conflicts);
                AddConflicts(mAddedMoved, conflicts);
                AddConflicts(mAddedDeleted, conflicts);
                AddConflicts(mModifiedDeleted, conflicts);
                AddConflicts(mModifiedModified, conflicts);
                AddConflicts(mMovedAdded, conflicts);
                AddConflicts(mMovedDeleted, conflicts);
                AddConflicts(mDivergentMoved, conflicts);
                AddConflicts(mCycleMoved, conflicts);
                AddConflicts(mMovedEvilTwins, conflicts);
                AddConflicts(mDeletedAdded, conflicts);
                AddConflicts(mDeletedMoved, conflicts);
                AddConflicts(mDeletedModified, conflicts);
                AddConflicts(mDeletedMovedSource, conflicts);
                AddConflicts(mMovedSourceDeleted, conflicts);
                return conflicts;
            }
        }

        public bool HasConflicts()
        {
            // Builds the whole combined list on every call.
            return Conflicts.Count > 0;
        }

        #endregion

        public List<Difference> OperationsToApply
        {
            get
            {
                // Order is adds, moves, deletes, modifies. OperationsApplied and
                // OperationsDiscarded use the same grouping.
                List<Difference> differences = new List<Difference>();
                differences.AddRange(mAddsToApply);
                differences.AddRange(mMovesToApply);
                differences.AddRange(mDeletesToApply);
                differences.AddRange(mModifiesToApply);
                return differences;
            }
        }

        public List<Difference> OperationsApplied
        {
            get
            {
                List<Difference> differences = new List<Difference>();
                differences.AddRange(mAddsApplied);
                differences.AddRange(mMovesApplied);
                differences.AddRange(mDeletesApplied);
                differences.AddRange(mModifiesApplied);
                return differences;
            }
        }

        public List<Difference> OperationsDiscarded
        {
            get
            {
                List<Difference> differences = new List<Difference>();
                differences.AddRange(mDiscardedAdded);
                differences.AddRange(mDiscardedMoved);
                differences.AddRange(mDiscardedDeleted);
                differences.AddRange(mDiscardedModified);
                return differences;
            }
        }

        public List<Conflict> GetSolvedNotAutomaticConflicts()
        {
            // GetSolvedConflicts returns a fresh list, so removals here never touch the stored
            // lists. Walking backwards keeps indices valid as RemoveAt shifts later items down.
            // Example: with resolved conflicts [A, B(automatic), C], i runs 2, 1, 0, and only B is
            // removed.
            List<Conflict> conflicts = GetSolvedConflicts();

            for (int i=conflicts.Count-1;i>=0;i--)
            {
                Conflict conflict = conflicts[i];
                
                // A conflict is dropped if it is automatic or if it was resolved with AutoMerge.
                if (conflict.IsAutomatic() || conflict.ConflictResolutionOption == ResolveConflictAction.AutoMerge)
                {
                    conflicts.RemoveAt(i);
                }
            }
            return conflicts;
        }

        public List<Conflict> GetSolvedConflicts()
        {
            return FindConflictsByStatus(true, Conflicts);
        }

        public List<Conflict> GetUnsolvedConflicts()
        {
            return FindConflictsByStatus(false, Conflicts);
        }

        /// <summary>
        /// Reads mModifiedModified directly and casts every entry, so any other type there would
        /// throw InvalidCastException. GetSolvedConflictList in MergeResolver only puts
        /// ModifiedModifiedConflict instances here.
        /// </summary>
        public List<ModifiedModifiedConflict> GetUnsolvedModifiedModifiedConflicts()
        {
            List<ModifiedModifiedConflict> conflicts = new List<ModifiedModifiedConflict>();
            foreach (Conflict conflict in mModifiedModified)
            {
                ModifiedModifiedConflict vvConflict = (ModifiedModifiedConflict)conflict;
                if (vvConflict.IsResolved())
                    continue;
                conflicts.Add(vvConflict);
            }

            return conflicts;
        }

        public bool HasUnsolvedConflicts()
        {
            // Builds Conflicts and then a filtered copy just to count it.
            return GetUnsolvedConflicts().Count > 0;
        }

        #region Internal methods

        /// <summary>
        /// A null or empty source list adds nothing.
        /// </summary>
        internal void AddConflicts(List<Conflict> list, List<Conflict> result)
        {
            if (list == null || list.Count == 0)
                return;

            result.AddRange(list);
        }

        /// <summary>
        /// Does not check for duplicates, unlike AddDiscardedDifference.
        /// </summary>
        internal void AddConflict(Conflict conflict, List<Conflict> result)
        {
            result.Add(conflict);
        }

        /// <summary>
        /// The type parameter lets a list of any Difference subtype be appended; a null or empty
        /// list is skipped.
        /// </summary>
        internal void AddDifferences<T>(List<T> list, List<Difference> result)
            where T : Difference
        {
            if (list == null || list.Count == 0)
                return;

            result.AddRange(list);
        }

        internal void AddDiscardedDifference (Difference difference, List<Difference> result)
        {
            // Contains compares with Equals and scans the whole list, so an equal difference is
            // stored once.
            if (result.Contains(difference))
                return;

            result.Add(difference);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Keeps the conflicts whose IsResolved equals bResolved, in their input order.
        /// </summary>
        private List<Conflict> FindConflictsByStatus(bool bResolved, List<Conflict> conflicts)
        {
            List<Conflict> result = new List<Conflict>();
            foreach (Conflict conflict in conflicts)
            {
                if (conflict.IsResolved() != bResolved)
                    continue;
                result.Add(conflict);
            }

            return result;
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Readonly means no list can be swapped for another; references handed out stay valid for
        /// the object's lifetime.
        /// </summary>
        readonly List<Conflict> mEvilTwins = new List<Conflict>();
        readonly List<Conflict> mAddedMoved = new List<Conflict>();
        readonly List<Conflict> mAddedDeleted = new List<Conflict>();
        readonly List<Conflict> mModifiedModified = new List<Conflict>();
        readonly List<Conflict> mModifiedDeleted = new List<Conflict>();
        readonly List<Conflict> mMovedAdded = new List<Conflict>();
        readonly List<Conflict> mMovedDeleted = new List<Conflict>();
        readonly List<Conflict> mDivergentMoved = new List<Conflict>();
        readonly List<Conflict> mCycleMoved = new List<Conflict>();
        readonly List<Conflict> mMovedEvilTwins = new List<Conflict>();

        readonly List<Conflict> mDeletedAdded = new List<Conflict>();
        readonly List<Conflict> mDeletedModified = new List<Conflict>();
        readonly List<Conflict> mDeletedMoved = new List<Conflict>();
        readonly List <Conflict> mDeletedMovedSource = new List<Conflict>();
        readonly List<Conflict> mMovedSourceDeleted = new List<Conflict>();
        readonly List<DeleteDeleteWarning> mDeletedDeletedWarning = new List<DeleteDeleteWarning>();

        readonly List<Difference> mAddsToApply = new List<Difference>();
        readonly List<Difference> mDeletesToApply = new List<Difference>();
        readonly List<Difference> mMovesToApply = new List<Difference>();
        readonly List<Difference> mModifiesToApply = new List<Difference>();

        readonly List<Difference> mDiscardedAdded = new List<Difference>();
        readonly List<Difference> mDiscardedModified = new List<Difference>();
        readonly List<Difference> mDiscardedMoved = new List<Difference>();
        readonly List<Difference> mDiscardedDeleted = new List<Difference>();

        readonly List<Difference> mAddDependencies = new List<Difference>();
        readonly List<Difference> mMoveDependencies = new List<Difference>();

        readonly List<Difference> mAddsApplied = new List<Difference>();
        readonly List<Difference> mDeletesApplied = new List<Difference>();
        readonly List<Difference> mMovesApplied = new List<Difference>();
        readonly List<Difference> mModifiesApplied = new List<Difference>();
        #endregion
    }
}
