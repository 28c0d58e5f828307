/*
 * Fetches diff lists from Plastic.API and caches one list for a branch and one list per changeset.
 * AreCalculated reports whether a cached result exists. Clear drops only the branch list, so
 * changeset results stay cached for the object's lifetime.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public class GetDifferences : IGetDifferences
    {
        /// <summary>
        /// The first call fetches under the lock; later calls return that same list whatever
        /// repSpec and brInfo they pass, until Clear.
        /// </summary>
        List<ClientDiff> IGetDifferences.ForBranch(
            RepositorySpec repSpec,
            BranchInfo brInfo)
        {
            lock (mLock)
            {
                if (mDiffs == null)
                {
                    mDiffs = Plastic.API.GetBranchDifferences(repSpec, brInfo);
                }

                return mDiffs;
            }
        }

        List<ClientDiff> IGetDifferences.ForChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo)
        {
            return GetChangesetDifferences(repSpec, csetInfo);
        }

        /// <summary>
        /// A null destination falls back to the cached single-changeset diff; a diff between two
        /// changesets is fetched on every call and never cached.
        /// </summary>
        List<ClientDiff> IGetDifferences.ForChangesets(
            RepositorySpec repSpec,
            ChangesetInfo srcCsetInfo,
            ChangesetInfo dstCsetInfo)
        {
            if (dstCsetInfo == null)
                return GetChangesetDifferences(repSpec, srcCsetInfo);

            return Plastic.API.GetChangesetsDifferences(repSpec, srcCsetInfo, dstCsetInfo);
        }

        /// <summary>
        /// Changesets are looked up in the per-changeset cache; any other object reports whether
        /// the branch list is cached.
        /// </summary>
        bool IGetDifferences.AreCalculated(RepObjectInfo repObject)
        {
            if (repObject is ChangesetInfo)
            {
                return mDiffsByCset.ContainsKey((ChangesetInfo)repObject);
            }

            return mDiffs != null;
        }

        void IGetDifferences.Clear()
        {
            mDiffs = null;
        }

        /// <summary>
        /// Caches by ChangesetInfo key without taking mLock.
        /// </summary>
        List<ClientDiff> GetChangesetDifferences(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo)
        {
            List<ClientDiff> changeDiffs;

            if (!mDiffsByCset.TryGetValue(csetInfo, out changeDiffs))
            {
                changeDiffs = Plastic.API.GetChangesetDifferences(repSpec, csetInfo);
                mDiffsByCset[csetInfo] = changeDiffs;
            }

            return changeDiffs;
        }

        List<ClientDiff> mDiffs;

        readonly Dictionary<ChangesetInfo, List<ClientDiff>> mDiffsByCset =
            new Dictionary<ChangesetInfo, List<ClientDiff>>();

        object mLock = new object();
    }
}
