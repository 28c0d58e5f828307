/*
 * Chooses the annotate loader for a repository object. A branch gets a branch-based loader keyed
 * by its ID, while a changeset or a marker gets a changeset-based loader; for a marker, that is
 * the changeset it points at. A null object, a null repository spec or any other kind of object
 * yields null.
 */
using Codice.CM.Client.Differences;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Common;

namespace PlasticGui.Diff.Annotate
{
    public static class BuildDiffAnnotateLoader
    {
        /// <summary>
        /// Takes the comparison method and the encoding from the current GUI configuration and
        /// passes them to the full overload.
        /// </summary>
        public static IDiffAnnotateLoader<DiffAnnotation> FromObjectInfo(
            RepositorySpec repSpec, RepObjectInfo obj)
        {
            return FromObjectInfo(
                repSpec,
                obj,
                PlasticGuiConfig.Get().Configuration.ComparisonMethod,
                PlasticGuiConfig.Get().Configuration.Encoding);
        }

        public static IDiffAnnotateLoader<DiffAnnotation> FromObjectInfo(
            RepositorySpec repSpec,
            RepObjectInfo obj,
            string comparisonMethod,
            string encoding)
        {
            if (obj == null)
                return null;

            if (repSpec == null)
                return null;

            // Each loader starts with only this root mount for the repository; xlinked mounts are
            // added later through FillXlinksTargets.
            MountPoint mount = MountPoint.BuildNotLoadedRootMountPoint(repSpec);

            if (obj is BranchInfo)
                return new DiffBranchAnnotateLoader(
                    mount,
                    ((BranchInfo)obj).Id,
                    comparisonMethod,
                    encoding);

            if (obj is ChangesetInfo)
                return new DiffChangesetAnnotateLoader(
                    mount,
                    ((ChangesetInfo)obj).ChangesetId,
                    comparisonMethod,
                    encoding);

            if (obj is MarkerInfo)
                return new DiffChangesetAnnotateLoader(
                    mount,
                    ((MarkerInfo)obj).Changeset,
                    comparisonMethod,
                    encoding);

            return null;
        }
    }
}
