/*
 * Contract with one parameterless Get that returns a RepositorySpec.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public interface IGetRepositorySpec
    {
        RepositorySpec Get();
    }
}
