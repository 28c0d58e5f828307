// Stand-in for ClientXlink of the client core (Codice.Client.Commands.Xlinks), which is not part of this project.
namespace Codice.Client.Commands.Xlinks
{
    public class ClientXlink
    {
    }
}
