/*
 * Caches changeset info per repository and changeset id, fetching it through the shared
 * Plastic.API on a miss. ResolveChangesetsIfNeeded fills the cache for a list of ids, and entries
 * stay until Clear empties it.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui
{
    public class ResolveChangeset : IResolveChangeset
    {
        ChangesetInfo IResolveChangeset.GetChangesetInfo(RepositorySpec repSpec, long csetId)
        {
            ChangesetInfo result;
            if (mChangesets.TryGetValue(GetKey(repSpec, csetId), out result))
                return result;

            // On a miss the repository info is fetched first, then the changeset; the result is
            // stored even when null, so a null answer is also served from the cache afterwards.
            result = Plastic.API.GetChangesetInfoFromId(Plastic.API.GetRepositoryInfo(repSpec), csetId);
            mChangesets[GetKey(repSpec, csetId)] = result;
            return result;
        }

        void IResolveChangeset.ResolveChangesetsIfNeeded(RepositorySpec repSpec, List<long> csetIds)
        {
            // Goes through GetChangesetInfo for each id, so ids already cached cost no API call
            // and duplicates are fetched once.
            foreach (long csetId in csetIds)
                ((IResolveChangeset)this).GetChangesetInfo(repSpec, csetId);
        }

        void IResolveChangeset.Clear()
        {
            mChangesets.Clear();
        }

        /// <summary>
        /// Combines the spec's string form with the id, e.g. the spec text followed by "#15", so
        /// the same id in two repositories gets two entries.
        /// </summary>
        static string GetKey(RepositorySpec repSpec, long csetId)
        {
            return repSpec + "#" + csetId;
        }

        readonly Dictionary<string, ChangesetInfo> mChangesets = new Dictionary<string, ChangesetInfo>();
    }
}
