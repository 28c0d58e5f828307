// Stand-in for the product's text diff library (Codice.CM.Client.Differences): change measures.
using System.Collections.Generic;

using DiffPlex.Model;

namespace Codice.CM.Client.Differences
{
    public static class FileDiff
    {
        // Share of the elements of both sequences that are deleted or inserted (0 equal, 1 all
        // changed); -1 when it is above maxAllowedChangesPerUnit.
        public static double GetChangesPerUnit(
            IDiffComparable comp1, IDiffComparable comp2, double maxAllowedChangesPerUnit)
        {
            int total = comp1.NumElements + comp2.NumElements;
            if (total == 0)
                return 0;

            int changed = 0;
            foreach (DiffBlock block in SequenceDiff.Calculate(Elements(comp1), Elements(comp2)))
                changed += block.DeleteCountA + block.InsertCountB;

            double result = (double)changed / total;
            return result > maxAllowedChangesPerUnit ? -1 : result;
        }

        internal static IList<object> Elements(IDiffComparable comparable)
        {
            List<object> result = new List<object>(comparable.NumElements);
            for (int i = 0; i < comparable.NumElements; i++)
                result.Add(comparable.GetElement(i));
            return result;
        }
    }
}
