// Stand-in for AskCredentialsToUser of the client core (Codice.Client.Common.Connection): the window that asks credentials.
namespace Codice.Client.Common.Connection
{
    public static class AskCredentialsToUser
    {
        public interface IGui
        {
        }
    }
}
