/*
 * Contract that gives the DiffIconConflictInfo for one Difference.
 */
using Codice.CM.SemanticMerge;

namespace XDiffGui.Semantic
{
    public interface IDiffIconConflictInfoCalculator
    {
        DiffIconConflictInfo GetConflictInfo(Difference diff);
    }
}
