// Stand-in for EnumMergeType of the client core (Codice.Client.BaseCommands.Merge): the kinds of merge.
namespace Codice.Client.BaseCommands.Merge
{
    public enum EnumMergeType
    {
        ChangesetMerge,
        BranchLabelMerge,
        LabelMerge,
        BranchCherryPick,
        ChangesetCherryPick,
        ChangesetIntervalCherryPick,
        CherrypickSubtractiveMerge,
        IntervalCherrypickSubtractiveMerge,
        IncomingMerge,
        BranchMergeTo,
        LabelMergeTo,
        ChangesetMergeTo
    }
}
