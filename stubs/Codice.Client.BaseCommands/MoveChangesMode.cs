// Stand-in for MoveChangesMode of the client core (Codice.Client.BaseCommands): what a check-in to another branch does with the changes.
namespace Codice.Client.BaseCommands
{
    public enum MoveChangesMode
    {
        MoveAndCheckin
    }
}
