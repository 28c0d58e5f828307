// Stand-in for IUpdateDownloader of the client core (Codice.Client.GameUI.Update), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.GameUI.Update
{
    public interface IUpdateDownloader
    {
        void DownloadFile(RepositorySpec repSpec, RevisionInfo revInfo, string path, int fsProtection, bool bOverwrite);
        void DownloadPending();
    }
}
