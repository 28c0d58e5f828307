// Stand-in for IBaseCommands of the client core (Codice.Client.BaseCommands): the client commands.
using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.Client.BaseCommands
{
    public interface IBaseCommands
    {
        void DownloadRevisionToFile(IItemHandler itemHandler, RepositorySpec repSpec, RevisionInfo revInfo, string file);
    }
}
