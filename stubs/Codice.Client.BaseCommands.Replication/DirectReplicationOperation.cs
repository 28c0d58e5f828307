// Stand-in for DirectReplicationOperation of the client core (Codice.Client.BaseCommands.Replication), which is not part of this project.
namespace Codice.Client.BaseCommands.Replication
{
    public class DirectReplicationOperation
    {
    }
}
