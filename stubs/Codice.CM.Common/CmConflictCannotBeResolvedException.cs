// Stand-in for CmConflictCannotBeResolvedException of the client core (Codice.CM.Common): a directory conflict that
// can't be solved until another one is.
namespace Codice.CM.Common
{
    public class CmConflictCannotBeResolvedException : CmException
    {
        public CmConflictCannotBeResolvedException(string message) : base(message)
        {
        }
    }
}
