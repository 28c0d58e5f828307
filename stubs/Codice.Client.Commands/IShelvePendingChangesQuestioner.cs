// Stand-in for IShelvePendingChangesQuestioner of the client core (Codice.Client.Commands): asks whether the pending
// changes are shelved before switching to the named object.
namespace Codice.Client.Commands
{
    public interface IShelvePendingChangesQuestioner
    {
        bool ShelvePendingChanges(string dstObjectName);
    }
}
