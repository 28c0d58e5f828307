// Stand-in for GetRepositoryHashingAlgorithmWithFallback of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.Utils;

namespace Codice.Client.Common
{
    public static class GetRepositoryHashingAlgorithmWithFallback
    {
        public static HashAlgorithmType Get(IRepositoryHandler repositoryHandler, RepId repId)
        {
            throw new NotSupportedException("Get is not stood in");
        }
    }
}
