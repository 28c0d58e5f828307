// Stand-in for UserAction of the client core (Codice.Client.Common), which is not part of this project.
namespace Codice.Client.Common
{
    public enum UserAction
    {
        Ask
    }
}
