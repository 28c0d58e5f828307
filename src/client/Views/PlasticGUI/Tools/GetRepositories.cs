/*
 * Lists all repositories with the credentials handler set to null and empty-credential saving
 * turned off. The finally block restores both previous settings even when the listing throws.
 */
using System.Collections;

using Codice.Client.Common.Connection;

namespace PlasticGui.WorkspaceWindow
{
  public static class GetRepositories
  {
    public static IList WithoutAskingCredentials()
    {
      AskCredentialsToUser.IGui oldCredentialsHandler = 
        PlasticMethodExceptionHandling.GetCredentialsHandler();

      bool oldSaveEmptyCredentialsValue = PlasticMethodExceptionHandling.SaveEmptyCredentias;

      try
      {
        PlasticMethodExceptionHandling.SaveEmptyCredentias = false;
        PlasticMethodExceptionHandling.InitializeAskCredentialsUi(null);

        // The list is handed back only after the finally block has put back the old handler and
        // flag.
        return Plastic.API.GetAllRepositories(true);
      }
      finally
      {
        PlasticMethodExceptionHandling.InitializeAskCredentialsUi(oldCredentialsHandler);
        PlasticMethodExceptionHandling.SaveEmptyCredentias = oldSaveEmptyCredentialsValue;
      }
    }
  }
}
