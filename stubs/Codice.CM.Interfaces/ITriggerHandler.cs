// Stand-in for ITriggerHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface ITriggerHandler
    {
        TriggerInfo[] GetTriggerList(EnumTriggerType type, EnumTriggerEventType eventType, RepositoryType repositoryType);
    }
}
