// Stand-in for IDiffViewDataProvider of the client core (Codice.Client.BaseCommands.Differences): gets the data of
// the revisions of a diff view into local files.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public interface IDiffViewDataProvider
    {
        void DownloadFile(
            IPreviewGeneratorFactory previewGeneratorFactory,
            RepositorySpec repSpec,
            RevisionInfo revision,
            EnumRevisionType dataType,
            string extension);

        void DownloadAll();

        string GetDownloadedFile(RepositorySpec repSpec, RevisionInfo revision);
    }
}
