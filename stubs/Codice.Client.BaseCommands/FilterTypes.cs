// Stand-in for FilterTypes of the client core (Codice.Client.BaseCommands): the kinds of item filter rules.
namespace Codice.Client.BaseCommands
{
    public enum FilterTypes
    {
        Ignored,
        Cloaked,
        HiddenChanges
    }
}
