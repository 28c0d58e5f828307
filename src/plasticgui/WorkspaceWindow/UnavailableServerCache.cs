using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
    internal class UnavailableServerCache
    {
        internal void Add(RepositorySpec repSpec)
        {
            lock (mServers)
                mServers.Add(repSpec.Server);
        }

        internal bool IsUnavailable(RepositorySpec repSpec)
        {
            lock (mServers)
                return mServers.Contains(repSpec.Server);
        }

        internal void ClearCache()
        {
            lock (mServers)
                mServers.Clear();
        }

        readonly HashSet<string> mServers = new HashSet<string>();
    }
}
