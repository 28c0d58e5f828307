// Stand-in for TriggerInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class TriggerInfo
    {
        public string Filter;

        public string Name;
    }
}
