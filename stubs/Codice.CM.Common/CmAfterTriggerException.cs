// Stand-in for CmAfterTriggerException of the client core (Codice.CM.Common): an after-operation trigger failed
// (the operation itself was done). The stand-in server runs no triggers.
namespace Codice.CM.Common
{
    public class CmAfterTriggerException : CmException
    {
        public CmAfterTriggerException(string key)
            : base(key)
        {
        }
    }
}
