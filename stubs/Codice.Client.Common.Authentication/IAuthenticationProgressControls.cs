// Stand-in for IAuthenticationProgressControls of the client core (Codice.Client.Common.Authentication): the progress of a sign-in.
namespace Codice.Client.Common.Authentication
{
    public interface IAuthenticationProgressControls
    {
        void ShowProgress(string message);
        void HideProgress();
    }
}
