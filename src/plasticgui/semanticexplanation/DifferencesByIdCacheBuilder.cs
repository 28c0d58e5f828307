/*
 * Indexes differences by their declaration id in a dictionary the caller owns. The list form
 * appends each difference to its declaration's list, creating lists as needed. The generic form
 * maps each id to one difference, and Dictionary.Add throws on a repeated id or an id already
 * present.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class DifferencesByIdCacheBuilder
    {
        public static void Build(
            Dictionary<long, List<Difference>> differencesCache, List<Difference> differences)
        {
            foreach (Difference difference in  differences)
            {
                AddDifferenceForDeclaration(differencesCache, difference, difference.Declaration.Id);
            }
        }

        internal static void Build<T>(
            Dictionary<long, T> differenceCache, List<T> differences) where T : Difference
        {
            foreach (T difference in differences)
            {
                differenceCache.Add(difference.Declaration.Id, difference);
            }
        }

        /// <summary>
        /// Generic over Difference subtypes so one helper fills lists of any such type.
        /// </summary>
        static void AddDifferenceForDeclaration<T>(Dictionary<long, List<T>> differencesCache,
            T difference, long declarationId) where T : Difference
        {
            List<T> differenceList;

            if (differencesCache.TryGetValue(declarationId, out differenceList))
            {
                differenceList.Add(difference);
                return;
            }

            differenceList = new List<T>();
            differenceList.Add(difference);
            differencesCache.Add(declarationId, differenceList);
        }
    }
}
