/*
 * Declares loading a list of annotations of type T for a revision, given the workspace, mount
 * point, file extension and local path.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;

namespace PlasticGui.Diff.Annotate
{
    public interface IAnnotateLoader<T>
    {
        List<T> LoadAnnotations(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            RevisionInfo revInfo,
            string extension,
            string localPath);
    }
}
