// Stand-in for MergeContributorType of the client core (Codice.Client.BaseCommands.Merge), which is not part of this project.
namespace Codice.Client.BaseCommands.Merge
{
    public enum MergeContributorType
    {
        Incoming,
        TotalChanges,
        Outgoing,
        yours,
        Update,
        Revert,
        Both,
        OnlyDest,
        OnlySource,
        Theirish,
        Forced
    }
}
