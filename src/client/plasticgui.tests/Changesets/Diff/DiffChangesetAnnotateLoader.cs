/*
 * Annotates changeset differences per mount point, in the same way as the branch loader but
 * storing changeset IDs. The constructor maps the root mount to the given changeset.
 * FillXlinksTargets maps each xlink mount whose destination changed to the changeset that the
 * xlink resolves to, and LoadAnnotations computes annotations only for mounts found in that map.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Annotate.ForDifferences;
using Codice.Client.Common;
using Codice.Client.Common.Xlinks;
using Codice.Client.Commands;


namespace PlasticGui.Diff.Annotate
{
    public class DiffChangesetAnnotateLoader : IDiffAnnotateLoader<DiffAnnotation>
    {
        public DiffChangesetAnnotateLoader(
            MountPoint mount,
            long csetId,
            string comparisongMethod,
            string encoding)
        {
            mCsetByMount.Add(mount, csetId);
            ComparisonMethod.TryGetTypeFromString(comparisongMethod, ref mComparisonMethod);
            mEncoding = EncodingManager.GetEncodingFromType(encoding);
        }

        Dictionary<MountPoint, long> mCsetByMount = new Dictionary<MountPoint, long>();

        public List<DiffAnnotation> LoadAnnotations(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            RevisionInfo revInfo,
            string extension,
            string localPath)
        {
            long csetId;
            // A mount that was never registered, such as an xlink not passed through
            // FillXlinksTargets, gets null instead of annotations.
            if (!mCsetByMount.TryGetValue(mount, out csetId))
                return null;

            return AnnotateForChangesetDifferences
                .CalculateChangesetDifferencesAnnotations(
                    mount.RepSpec, revInfo, extension, csetId,
                    mComparisonMethod, mEncoding);
        }

        public void FillXlinksTargets(List<ClientDiff> diffs)
        {
            if (diffs == null)
                return;

            foreach (ClientDiff diff in diffs)
            {
                if (!(diff.Diff is DiffXlinkChanged))
                    continue;

                AddXlinkTargetChangeset(diff);
            }
        }

        /// <summary>
        /// The xlink's changeset ID is stored directly, so no ChangesetInfo is fetched here and no
        /// missing-changeset error is raised, unlike in the branch loader.
        /// </summary>
        void AddXlinkTargetChangeset(ClientDiff diff)
        {
            DiffXlinkChanged rootDiff = (DiffXlinkChanged)diff.Diff;

            if (rootDiff.Status != DiffXlinkChanged.DiffNodeStatus.ChangedDestination)
                return;

            if (rootDiff.Xlink == null)
                return;

            long csetId =
                XlinkResolver.Get().GetChangesetId(rootDiff.Xlink, diff.Mount.RepSpec);

            MountPoint mount = new MountPoint(
                MountPointId.BuildForXlink(rootDiff.Xlink.GUID, diff.Mount.Id),
                XlinkResolver.Get().GetValidRepositorySpec(rootDiff.Xlink, diff.Mount.RepSpec));

            // Assigning through the indexer lets a repeated xlink mount overwrite its entry rather
            // than throw.
            mCsetByMount[mount] = csetId;
        }

        ComparisonMethodTypes mComparisonMethod;
        System.Text.Encoding mEncoding;
    }
}
