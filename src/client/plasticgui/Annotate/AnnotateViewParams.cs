/*
 * Identifies what an annotate view shows: repository, revision, repository path and local path,
 * all set once by the constructor and read-only afterwards.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public class AnnotateViewParams
    {
        public readonly RepositorySpec RepSpec;
        public readonly RevisionInfo RevInfo;
        public readonly string CmPath;
        public readonly string LocalPath;

        public AnnotateViewParams(
            RepositorySpec repSpec,
            RevisionInfo revInfo,
            string cmPath,
            string localPath)
        {
            RepSpec = repSpec;
            RevInfo = revInfo;
            CmPath = cmPath;
            LocalPath = localPath;
        }
    }
}
