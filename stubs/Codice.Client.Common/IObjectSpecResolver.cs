// Stand-in for IObjectSpecResolver of the client core (Codice.Client.Common): the object an object spec names.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public interface IObjectSpecResolver
    {
        RepObjectInfo GetObjectInfoFromSpec(ObjectSpec objectSpec);
    }
}
