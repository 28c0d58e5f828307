// Stand-in for LocalChangesApplierMode of the client core (Codice.Client.BaseCommands), which is not part of this project.
namespace Codice.Client.BaseCommands
{
    public enum LocalChangesApplierMode
    {
        Default,
        IgnoreOutOfDate,
        UndoCheckout
    }
}
