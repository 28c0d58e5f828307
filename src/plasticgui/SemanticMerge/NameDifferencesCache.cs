/*
 * Groups differences by their declaration identifier, so callers can fetch every difference that
 * shares a name, ask whether any are left, flatten them back into one list, and remove them one at
 * a time. Both constructors feed the same generic builder, which skips declarations with a null
 * identifier and appends to the existing bucket when a name repeats. Remove drops a name as soon
 * as its bucket empties, so no name ever maps to an empty list and HasDifferences counts only
 * names that still have entries.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    internal class NameDifferencesCache
    {
        internal NameDifferencesCache(List<Difference> differencesList)
        {
            mNameDifferences = BuildNameDifferencesCache(differencesList);
        }

        internal NameDifferencesCache(List<DiffMoved> movedList)
        {
            mNameDifferences = BuildNameDifferencesCache(movedList);
        }

        internal bool HasDifferences()
        {
            return mNameDifferences.Count > 0;
        }

        /// <summary>
        /// Returns null both for a null name and for a name with no bucket. Otherwise it returns
        /// the cached list itself, so changes made through it change the cache.
        /// </summary>
        internal List<Difference> GetSameNameDifferences(string name)
        {
            if (name == null)
                return null;

            List<Difference> nameDifferences;
            mNameDifferences.TryGetValue(
                name, out nameDifferences);
            return nameDifferences;
        }

        /// <summary>
        /// The result follows dictionary enumeration order, not the order of the list passed to the
        /// constructor.
        /// </summary>
        internal List<Difference> GetDifferences()
        {
            List<Difference> result = new List<Difference>();
            foreach (List<Difference> nameDifferences in mNameDifferences.Values)
            {
                result.AddRange(nameDifferences);
            }
            return result;
        }

        /// <summary>
        /// Differences with a null identifier were never cached, so there is nothing to remove for
        /// them.
        /// </summary>
        internal void Remove(Difference node)
        {
            if (node.Declaration.Identifier == null)
                return;

            List<Difference> nameDifferences;
            if (!mNameDifferences.TryGetValue(
                    node.Declaration.Identifier, out nameDifferences))
                return;

            nameDifferences.Remove(node);
            if (nameDifferences.Count != 0)
                return;

            // Dropping the emptied key keeps HasDifferences false once every difference has been
            // removed.
            mNameDifferences.Remove(node.Declaration.Identifier);
        }

        static Dictionary<string, List<Difference>> BuildNameDifferencesCache<T>(
            List<T> differencesList) where T : Difference
        {
            Dictionary<string, List<Difference>> result =
                new Dictionary<string, List<Difference>>();

            // A null or empty input yields an empty dictionary rather than null, so lookups and
            // HasDifferences still work.
            if (differencesList == null || differencesList.Count == 0)
                return result;

            foreach (T diff in differencesList)
            {
                // The declaration can have a null identifier.
                if (diff.Declaration.Identifier == null)
                    continue;

                List<Difference> nameDifferences;
                if (result.TryGetValue(diff.Declaration.Identifier, out nameDifferences))
                {
                    nameDifferences.Add(diff);
                    continue;
                }

                nameDifferences = new List<Difference>() { diff };
                result.Add(diff.Declaration.Identifier, nameDifferences);
            }
            return result;
        }

        readonly Dictionary<string, List<Difference>> mNameDifferences;
    }
}
