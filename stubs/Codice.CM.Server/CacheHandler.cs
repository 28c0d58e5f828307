// Stand-in for the cache server's (proxy's) handler (Codice.CM.Server): the proxy fetches revision data from the in-process store.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.Client.BaseCommands.IssueTracker;

namespace Codice.CM.Server
{
    public class CacheHandler : ICacheHandler
    {
        // The data of each revision is read from its repository into the proxy's cache (an unknown revision fails).
        public void GetObjectsData(string server, RepId id, long[] revIds, EnumDataType[] types, ulong[] segments)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(server, id);

            lock (mCache)
            {
                foreach (long revId in revIds)
                {
                    repository.GetRevision(revId);
                    mCache[revId] = repository.GetContent(revId);
                }
            }
        }

        readonly Dictionary<long, byte[]> mCache = new Dictionary<long, byte[]>();
    }
}
