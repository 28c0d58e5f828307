// Stand-in for OrganizationsResponse of the client core's web API (Codice.Client.Common.WebApi.Responses): the cloud
// servers (organizations) of a user.
using System.Collections.Generic;

namespace Codice.Client.Common.WebApi.Responses
{
    public class OrganizationsResponse : ErrorResponse
    {
        public List<string> CloudServers = new List<string>();

        public Dictionary<string, OrganizationInformation> OrganizationInfo =
            new Dictionary<string, OrganizationInformation>();

        public class OrganizationInformation
        {
            public string DisplayName;

            public string GenesisOrganizationId;

            public string Slug;
        }
    }
}
