// Stand-in for CalculateLocalChangesInvolvedInUpdate of the client core (Codice.Client.GameUI.Update): the local
// changes of the items that the update also changes (the file conflicts of the out-of-date calculation).
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace Codice.Client.GameUI.Update
{
    public static class CalculateLocalChangesInvolvedInUpdate
    {
        public static List<ChangeInfo> Calculate(
            List<ChangeInfo> changeInfos, OutOfDateCalculator.InvolvedChangedItems involvedChangedItems)
        {
            return changeInfos.FindAll(change => involvedChangedItems.Paths.Contains(change.Path));
        }
    }
}
