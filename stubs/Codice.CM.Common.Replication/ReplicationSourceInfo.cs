// Stand-in for ReplicationSourceInfo of the client core (Codice.CM.Common.Replication), which is not part of this project.
namespace Codice.CM.Common.Replication
{
    public class ReplicationSourceInfo
    {
        public string RepositoryName;
        public string Server;
    }
}
