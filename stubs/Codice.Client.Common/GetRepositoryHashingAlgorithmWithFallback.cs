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
            // The in-process server hashes as the client is set up: SHA-256 when FIPS-compliant, MD5 otherwise.
            return ClientConfig.IsFIPSCompliant() ? HashAlgorithmType.Sha256 : HashAlgorithmType.Md5;
        }
    }
}
