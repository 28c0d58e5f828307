// Stand-in for CheckinProgress of the client core (Codice.Client.GameUI.Checkin), which is not part of this project.
namespace Codice.Client.GameUI.Checkin
{
    public class CheckinProgress
    {
    }
}
