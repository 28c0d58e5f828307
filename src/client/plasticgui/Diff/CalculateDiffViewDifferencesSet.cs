/*
 * Builds the view-ready set of differences for a list of client diffs, optionally folds refactor
 * groups into it, and memoizes each result. ForClientDiffs first looks up a cache keyed by the
 * diff list instance plus the merge-tracking and refactor flags. On a hit it calls the update
 * delegate at once. On a miss it computes the set on a background thread, stores it and then calls
 * the delegate. A cached set is returned for the same list instance and flags until ClearCache is
 * called.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.SemanticMerge.MultiFile;
using PlasticGui.Diff.Semantic;

namespace PlasticGui.Diff
{
    public class CalculateDiffViewDifferencesSet
    {
        public CalculateDiffViewDifferencesSet(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver)
        {
            mWkInfo = wkInfo;
            mBranchResolver = branchResolver;
        }

        public void ClearCache()
        {
            mDiffsSetCache.Clear();
        }

        /// <summary>
        /// Both the cached path and the computed path call updateDelegate with the same list and an
        /// unchanged fromToggleRefactors, then call afterUpdateDiffs if it is given. When the
        /// computation fails, neither callback runs and nothing is cached.
        /// </summary>
        public void ForClientDiffs(
            List<ClientDiff> clientDiffs,
            List<RefactorGroup> refactorGroups,
            bool shouldSkipMergeTracking,
            bool fromToggleRefactors,
            Action<List<ClientDiff>, DiffViewDifferencesSet, bool> updateDelegate,
            Action afterUpdateDiffs = null)
        {
            // The refactor flag records only whether refactorGroups was supplied, not its
            // contents, so two calls with different non-null groups share one cache entry.
            DiffsSetCacheKey diffConfiguration = new DiffsSetCacheKey(
                clientDiffs,
                shouldSkipMergeTracking,
                refactorGroups != null);

            if (mDiffsSetCache.TryGetValue(
                    diffConfiguration, out DiffViewDifferencesSet cachedDiffSet))
            {
                updateDelegate(clientDiffs, cachedDiffSet, fromToggleRefactors);
                if (afterUpdateDiffs != null)
                    afterUpdateDiffs();
                return;
            }

            DiffViewDifferencesSet result = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The standard entries are computed first, and refactor groups, when present,
                    // are applied on top of that result.
                    result = RevisionInfoCodeReviewAdapter.CalculateCodeReviewEntries(
                        mWkInfo,
                        clientDiffs,
                        mBranchResolver,
                        shouldSkipMergeTracking);

                    if (refactorGroups != null)
                        result = AdaptStandardDifferencesToIncludeRefactorGroups(
                            result, refactorGroups);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The result is stored only after success, so a failed computation is tried
                    // again on the next call with the same key.
                    mDiffsSetCache[diffConfiguration] = result;

                    updateDelegate(clientDiffs, result, fromToggleRefactors);
                    if (afterUpdateDiffs != null)
                    {
                        afterUpdateDiffs();
                    }
                });
        }

        static DiffViewDifferencesSet AdaptStandardDifferencesToIncludeRefactorGroups(
            DiffViewDifferencesSet diffSet,
            List<RefactorGroup> refactorGroups)
        {
            if (refactorGroups == null)
                return null;

            // An empty group list leaves the standard set unchanged instead of passing it to the
            // semantic adapter.
            if (refactorGroups.Count == 0)
                return diffSet;

            return SemanticDiffViewDifferencesAdapter.Adapt(
                diffSet, refactorGroups);
        }

        readonly WorkspaceInfo mWkInfo;
        readonly BranchResolver mBranchResolver;

        /// <summary>
        /// A custom comparer makes the struct key compare by its three fields.
        /// </summary>
        readonly Dictionary<DiffsSetCacheKey, DiffViewDifferencesSet> mDiffsSetCache =
            new Dictionary<DiffsSetCacheKey, DiffViewDifferencesSet>(new DiffsSetCacheKeyComparer());

        struct DiffsSetCacheKey
        {
            internal readonly List<ClientDiff> ClientDiffs;
            internal readonly bool IsSkipMergeTrackingEnabled;
            internal readonly bool IsShowRefactorsEnabled;

            internal DiffsSetCacheKey(
                List<ClientDiff> clientDiffs,
                bool isSkipMergeTrackingEnabled,
                bool isShowRefactorsEnabled)
            {
                ClientDiffs = clientDiffs;
                IsSkipMergeTrackingEnabled = isSkipMergeTrackingEnabled;
                IsShowRefactorsEnabled = isShowRefactorsEnabled;
            }
        }

        class DiffsSetCacheKeyComparer : IEqualityComparer<DiffsSetCacheKey>
        {
            bool IEqualityComparer<DiffsSetCacheKey>.Equals(DiffsSetCacheKey x, DiffsSetCacheKey y)
            {
                // List<T>.Equals is reference equality, so keys match only when the very same list
                // object is passed, not a copy with equal contents.
                return x.ClientDiffs.Equals(y.ClientDiffs) &&
                    x.IsSkipMergeTrackingEnabled == y.IsSkipMergeTrackingEnabled &&
                    x.IsShowRefactorsEnabled == y.IsShowRefactorsEnabled;
            }

            int IEqualityComparer<DiffsSetCacheKey>.GetHashCode(DiffsSetCacheKey key)
            {
                // The hash adds the list's reference hash to the hashes of the two flags; Equals
                // above resolves any collisions.
                return key.ClientDiffs.GetHashCode() +
                    key.IsSkipMergeTrackingEnabled.GetHashCode() +
                    key.IsShowRefactorsEnabled.GetHashCode();
            }
        }
    }
}
