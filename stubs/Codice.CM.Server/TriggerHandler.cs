// Stand-in for the product's repository server (Codice.CM.Server): the trigger handler. The in-process server runs no
// triggers, so it lists none.
using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class TriggerHandler : ITriggerHandler
    {
        public TriggerInfo[] GetTriggerList(
            EnumTriggerType type, EnumTriggerEventType eventType, RepositoryType repositoryType)
        {
            return new TriggerInfo[0];
        }
    }
}
