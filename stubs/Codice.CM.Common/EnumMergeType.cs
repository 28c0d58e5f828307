// Stand-in for EnumMergeType of the client core (Codice.CM.Common): the kinds of merge the merge view runs.
namespace Codice.CM.Common
{
    public enum EnumMergeType
    {
        ChangesetMerge,
        ChangesetMergeTo,
        ChangesetCherryPick,
        ChangesetIntervalCherryPick,
        CherrypickSubtractiveMerge,
        IntervalCherrypickSubtractiveMerge,
        BranchCherryPick,
        BranchMergeTo,
        BranchLabelMerge,
        LabelMerge,
        LabelMergeTo,
        IncomingMerge
    }
}
