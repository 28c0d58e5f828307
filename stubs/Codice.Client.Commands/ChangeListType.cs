// Stand-in for ChangeListType of the client core (Codice.Client.Commands): the default changelist or one the user made.
namespace Codice.Client.Commands
{
    public enum ChangeListType
    {
        Default,
        UserDefined
    }
}
