// Stand-in for CheckinResult of the client core (Codice.Client.Commands.CheckIn), which is not part of this project.
namespace Codice.Client.Commands.CheckIn
{
    public class CheckinResult
    {
        public long LastCreatedChangesetId;
    }
}
