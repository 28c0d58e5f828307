// Stand-in for SpecResolver of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class SpecResolver
    {
        public ObjectInfo GetObjectInfoFromSpec(ObjectSpec objectSpec)
        {
            BaseRevSpec revSpec = objectSpec as BaseRevSpec;
            if (revSpec == null)
                throw new NotSupportedException("GetObjectInfoFromSpec is not stood in");

            RevisionInfo result = RepositoryServer.Get().GetRepository(
                revSpec.repSpec.Server, revSpec.repSpec.Name).FindRevision(revSpec.revisionId);
            return result == null ? null : RevisionInfoCloner.CloneRevision(result);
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
