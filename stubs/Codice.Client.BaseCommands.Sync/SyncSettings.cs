// Stand-in for SyncSettings of the client core (Codice.Client.BaseCommands.Sync): the foreign repository
// to sync with and its credentials.
namespace Codice.Client.BaseCommands.Sync
{
    public class SyncSettings
    {
        public string Type;
        public string Repository;
        public string User;
        public string Password;

        public void SetRepositoryFromString(string repository)
        {
            Repository = repository.Trim();
        }
    }
}
