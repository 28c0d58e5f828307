// Stand-in for RepositorySpecResolverProvider of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class RepositorySpecResolverProvider
    {
        public static RepositorySpecResolverProvider Get()
        {
            throw new NotSupportedException("Get is not stood in");
        }

        public RepositoryInfo GetRepInfo(RepositorySpec repSpec)
        {
            throw new NotSupportedException("GetRepInfo is not stood in");
        }
    }
}
