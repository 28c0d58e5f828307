// Stand-in for GetCloudOrganization of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class GetCloudOrganization
    {
        public static string FromRepSpec(RepositorySpec repSpec)
        {
            throw new NotSupportedException("FromRepSpec is not stood in");
        }
    }
}
