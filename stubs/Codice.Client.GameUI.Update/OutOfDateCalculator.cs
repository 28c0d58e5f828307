// Stand-in for OutOfDateCalculator of the client core (Codice.Client.GameUI.Update), which is not part of this project.
namespace Codice.Client.GameUI.Update
{
    public class OutOfDateCalculator
    {
    }
}
