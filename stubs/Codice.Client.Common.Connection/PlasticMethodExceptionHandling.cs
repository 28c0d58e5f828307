// Stand-in for PlasticMethodExceptionHandling of the client core (Codice.Client.Common.Connection): holds the window
// that asks the user credentials when a server refuses them, and whether empty credentials are saved.
namespace Codice.Client.Common.Connection
{
    public static class PlasticMethodExceptionHandling
    {
        public static bool SaveEmptyCredentias = true;

        public static AskCredentialsToUser.IGui GetCredentialsHandler()
        {
            return mCredentialsHandler;
        }

        public static void InitializeAskCredentialsUi(AskCredentialsToUser.IGui credentialsHandler)
        {
            mCredentialsHandler = credentialsHandler;
        }

        static AskCredentialsToUser.IGui mCredentialsHandler;
    }
}
