// Stand-in for LockRule of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class LockRule
    {
        public string Rules = string.Empty;
    }
}
