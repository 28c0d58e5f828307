// Stand-in for SwitchToSelectorEntry of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class SwitchToSelectorEntry
    {
        public RepositoryInfo RepInfo;
    }
}
