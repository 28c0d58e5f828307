// Stand-in for Credentials of the client core (Codice.Client.Common.Connection), which is not part of this project.
namespace Codice.Client.Common.Connection
{
    public class Credentials
    {
    }
}
