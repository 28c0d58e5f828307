// Stand-in for SpecResolver of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class SpecResolver
    {
        public ObjectInfo GetObjectInfoFromSpec(ObjectSpec objectSpec)
        {
            throw new NotSupportedException("GetObjectInfoFromSpec is not stood in");
        }

        public IList<RevisionInfo> GetRevisionInfosFromSpec(RepositorySpec repSpec, List<BaseRevSpec> revSpecs)
        {
            throw new NotSupportedException("GetRevisionInfosFromSpec is not stood in");
        }

        public SpecResolver()
        {
        }

        public SpecResolver(RepositoryInfo repInfo)
        {
        }
    }
}
