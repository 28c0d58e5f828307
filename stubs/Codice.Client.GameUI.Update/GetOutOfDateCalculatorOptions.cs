// Stand-in for GetOutOfDateCalculatorOptions of the client core (Codice.Client.GameUI.Update), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.GameUI.Update
{
    public static class GetOutOfDateCalculatorOptions
    {
        public static OutOfDateCalculator.Options ForWorkspace(WorkspaceInfo wkInfo)
        {
            return OutOfDateCalculator.Options.None;
        }
    }
}
