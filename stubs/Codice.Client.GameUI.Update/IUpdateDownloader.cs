// Stand-in for IUpdateDownloader of the client core (Codice.Client.GameUI.Update), which is not part of this project.
namespace Codice.Client.GameUI.Update
{
    public interface IUpdateDownloader
    {
    }
}
