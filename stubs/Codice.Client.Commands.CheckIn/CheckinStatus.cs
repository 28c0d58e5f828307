// Stand-in for CheckinStatus of the client core (Codice.Client.Commands.CheckIn), which is not part of this project.
namespace Codice.Client.Commands.CheckIn
{
    public class CheckinStatus
    {
        public EnumCheckinStatus Status;
    }
}
