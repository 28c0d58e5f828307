// Stand-in for EnumTriggerEventType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum EnumTriggerEventType
    {
        Before,
        After
    }
}
