// Stand-in for FilterMode of the client core (Codice.Client.BaseCommands): whether filter rules apply to one workspace or to all.
namespace Codice.Client.BaseCommands
{
    public enum FilterMode
    {
        CurrentWorkspace,
        Global
    }
}
