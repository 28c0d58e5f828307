// Stand-in for AclParams of the client core (Codice.Client.BaseCommands.Acl), which is not part of this project.
namespace Codice.Client.BaseCommands.Acl
{
    public class AclParams
    {
    }
}
