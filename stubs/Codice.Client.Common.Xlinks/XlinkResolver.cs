// Stand-in for XlinkResolver of the client core (Codice.Client.Common.Xlinks): the repository and changeset an xlink
// points to, looked up in the in-process repository server.
using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.CM.Server;

namespace Codice.Client.Common.Xlinks
{
    public class XlinkResolver
    {
        public static XlinkResolver Get()
        {
            return mInstance;
        }

        public RepositorySpec GetValidRepositorySpec(Xlink xlink, RepositorySpec parentRepSpec)
        {
            return xlink.RepSpec ?? parentRepSpec;
        }

        public long GetChangesetId(Xlink xlink, RepositorySpec parentRepSpec)
        {
            RepositorySpec repSpec = GetValidRepositorySpec(xlink, parentRepSpec);

            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name)
                .GetChangeset(xlink.ChangesetGuid).ChangesetId;
        }

        static readonly XlinkResolver mInstance = new XlinkResolver();
    }
}
