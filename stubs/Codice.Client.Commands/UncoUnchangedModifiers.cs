// Stand-in for UncoUnchangedModifiers of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public enum UncoUnchangedModifiers
    {
        None
    }
}
