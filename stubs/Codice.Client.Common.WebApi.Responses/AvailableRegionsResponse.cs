// Stand-in for AvailableRegionsResponse of the client core's web API (Codice.Client.Common.WebApi.Responses): the datacenters.
using System.Collections.Generic;

namespace Codice.Client.Common.WebApi.Responses
{
    public class AvailableRegionsResponse : ErrorResponse
    {
        public List<AvailableRegion> RegionDetails = new List<AvailableRegion>();

        public int DefaultRegionIndex;
    }
}
