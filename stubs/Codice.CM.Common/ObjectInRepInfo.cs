// Stand-in for ObjectInRepInfo of the client core (Codice.CM.Common): an object that belongs to a repository.
namespace Codice.CM.Common
{
    public class ObjectInRepInfo : ObjectInfo
    {
        public RepId RepId;
    }
}
