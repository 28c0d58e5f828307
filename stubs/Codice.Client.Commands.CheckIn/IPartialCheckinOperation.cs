// Stand-in for IPartialCheckinOperation of the client core (Codice.Client.Commands.CheckIn), which is not part of this project.
namespace Codice.Client.Commands.CheckIn
{
    public interface IPartialCheckinOperation
    {
    }
}
