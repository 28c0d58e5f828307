// Stand-in for EnumCheckinStatus of the client core (Codice.Client.Commands.CheckIn): the stage a check-in is at.
namespace Codice.Client.Commands.CheckIn
{
    public enum EnumCheckinStatus
    {
        Running,
        Cancelling,
        Finished
    }
}
