// Stand-in for EnumMergeType of the client core (Codice.CM.Common): the kinds of merge.
namespace Codice.CM.Common
{
    public enum EnumMergeType
    {
        ChangesetMerge,
        ChangesetMergeTo,
        BranchMergeTo,
        LabelMerge,
        LabelMergeTo,
        BranchLabelMerge,
        BranchCherryPick,
        ChangesetCherryPick,
        ChangesetIntervalCherryPick,
        CherrypickSubtractiveMerge,
        IntervalCherrypickSubtractiveMerge,
        IncomingMerge
    }
}
