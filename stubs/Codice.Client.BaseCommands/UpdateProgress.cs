// Stand-in for UpdateProgress of the client core (Codice.Client.BaseCommands), which is not part of this project.
namespace Codice.Client.BaseCommands
{
    public class UpdateProgress
    {
    }
}
