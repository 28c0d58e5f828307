// Stand-in for CheckinTree of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public class CheckinTree
    {
        public long CreatedChangesetId;
        public Codice.CM.Common.RepositoryInfo RepInfo;
    }
}
