// Stand-in for ICheckinOperation of the client core (Codice.Client.Commands.CheckIn), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands.CheckIn
{
    public interface ICheckinOperation
    {
        CheckinResult Run(WorkspaceInfo wkInfo, CheckinParams checkinParams);
        CheckinStatus GetCheckinStatus();
        void Cancel();
    }
}
