// Stand-in for MergeContributorType of the client core (Codice.Client.BaseCommands.Merge), which is not part of this project.
namespace Codice.Client.BaseCommands.Merge
{
    public enum MergeContributorType
    {
        Incoming,
        Outgoing,
        yours,
        Update,
        Both,
        OnlyDest,
        OnlySource,
        Forced
    }
}
