// Stand-in for Persistence of the client core (Codice.Client.Commands): whether an empty changelist is kept.
namespace Codice.Client.Commands
{
    public enum Persistence
    {
        NotPersistent,
        Persistent
    }
}
