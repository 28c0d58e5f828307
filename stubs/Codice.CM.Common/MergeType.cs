// Stand-in for MergeType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum MergeType
    {
        CherryPick,
        IntervalCherryPick,
        IntervalCherryPickSubtractiveMerge,
        Merge,
        SubtractiveMerge
    }
}
