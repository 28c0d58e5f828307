using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class UnavailableServerCache
    {
        public bool IsUnavailable(RepositorySpec repSpec)
        {
            lock (mServers)
                return mServers.Contains(repSpec.Server);
        }

        public void Add(RepositorySpec repSpec)
        {
            lock (mServers)
                mServers.Add(repSpec.Server);
        }

        public void ClearCache()
        {
            lock (mServers)
                mServers.Clear();
        }

        readonly HashSet<string> mServers = new HashSet<string>();
    }
}
