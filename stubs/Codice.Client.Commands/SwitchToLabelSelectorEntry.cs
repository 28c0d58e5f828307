// Stand-in for SwitchToLabelSelectorEntry of the client core (Codice.Client.Commands): a selector entry naming a label.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class SwitchToLabelSelectorEntry : SwitchToSelectorEntry
    {
        public SwitchToLabelSelectorEntry(RepositoryInfo repInfo, string labelName)
        {
            RepInfo = repInfo;
            LabelName = labelName;
        }

        public readonly string LabelName;
    }
}
