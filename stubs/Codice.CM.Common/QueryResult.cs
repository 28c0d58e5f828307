// Stand-in for QueryResult of the client core (Codice.CM.Common), which is not part of this project.
using System.Collections;

namespace Codice.CM.Common
{
    public class QueryResult
    {
        public IList[] Result;

        public RepositoryInfo[] RepInfos;

        public EnumQueryObjectType ObjectType;
    }
}
