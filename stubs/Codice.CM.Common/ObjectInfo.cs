// Stand-in for ObjectInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class ObjectInfo
    {
        public long Id;
        public SEID Owner;
    }
}
