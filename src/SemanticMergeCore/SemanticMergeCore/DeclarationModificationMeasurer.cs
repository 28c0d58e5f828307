/*
 * Base class for measuring how much a declaration changed, as changes per unit between two
 * diffable sequences. Subclasses supply the sequences and can cache them in mDeclarations by
 * declaration id.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    internal abstract class DeclarationModificationMeasurer
    {
        protected const double TOTALLY_CHANGED = 1.0D;

        /// <summary>
        /// Keyed by Declaration.Id and shared with subclasses, so one cached entry serves every
        /// comparison involving that id.
        /// </summary>
        protected Dictionary<long, BodyDiffComparableProxy> mDeclarations = 
            new Dictionary<long, BodyDiffComparableProxy>();

        internal abstract double GetChangesPerUnit(
            Codice.Tree.Declaration baseDeclaration,
            Codice.Tree.Declaration declaration,
            double maxAllowedChangesPerUnit);

        protected double GetChangesPerUnit(
            IDiffComparable comp1,
            IDiffComparable comp2,
            double maxAllowedChangesPerUnit)
        {
            // A missing side, a negative result from FileDiff, or any exception is treated as
            // TOTALLY_CHANGED (1.0) instead of being passed to the caller.
            if (comp1 == null || comp2 == null)
                return TOTALLY_CHANGED;

            try
            {
                double cpp = Codice.CM.Client.Differences.FileDiff.GetChangesPerUnit(
                    comp1, comp2, maxAllowedChangesPerUnit);

                if (cpp < 0)
                    return TOTALLY_CHANGED;

                return cpp;
            }
            catch
            {
                return TOTALLY_CHANGED;
            }
        }
    }
}
