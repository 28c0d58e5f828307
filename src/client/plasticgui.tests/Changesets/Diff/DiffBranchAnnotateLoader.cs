/*
 * Annotates branch differences per mount point. The loader keeps a map from mount point to branch
 * ID, which the constructor seeds with the root mount. FillXlinksTargets adds entries for xlinked
 * repositories whose target changed, and LoadAnnotations looks up the requested mount and computes
 * annotations against that branch. A mount is annotated only once it is in the map, so an xlink
 * mount needs FillXlinksTargets to have seen its diff first.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Interfaces;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Annotate.ForDifferences;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Xlinks;


namespace PlasticGui.Diff.Annotate
{
    public class DiffBranchAnnotateLoader : IDiffAnnotateLoader<DiffAnnotation>
    {
        public DiffBranchAnnotateLoader(
            MountPoint mount,
            long brId,
            string comparisongMethod,
            string encoding)
        {
            mBrByMount.Add(mount, brId);
            ComparisonMethod.TryGetTypeFromString(comparisongMethod, ref mComparisonMethod);
            mEncoding = EncodingManager.GetEncodingFromType(encoding);
        }

        Dictionary<MountPoint, long> mBrByMount = new Dictionary<MountPoint, long>();

        /// <summary>
        /// Returns null for a mount that is not in the map. Otherwise the mount's repository spec,
        /// the stored branch ID, the comparison method and the encoding drive the calculation.
        /// </summary>
        public List<DiffAnnotation> LoadAnnotations(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            RevisionInfo revInfo,
            string extension,
            string localPath)
        {
            long brId;
            if (!mBrByMount.TryGetValue(mount, out brId))
                return null;

            return AnnotateForBranchDifferences
                .CalculateBranchDifferencesAnnotations(
                    mount.RepSpec, revInfo, extension, brId,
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

                AddXlinkTargetBranch(diff);
            }
        }

        /// <summary>
        /// Records the branch of the changeset that an xlink now points to. Only xlink diffs with
        /// ChangedDestination status and a non-null xlink are used.
        /// </summary>
        void AddXlinkTargetBranch(ClientDiff diff)
        {
            DiffXlinkChanged rootDiff = (DiffXlinkChanged)diff.Diff;

            if (rootDiff.Status != DiffXlinkChanged.DiffNodeStatus.ChangedDestination)
                return;

            if (rootDiff.Xlink == null)
                return;

            RepositorySpec repSpec =
                XlinkResolver.Get().GetValidRepositorySpec(rootDiff.Xlink, diff.Mount.RepSpec);

            long csetId =
                XlinkResolver.Get().GetChangesetId(rootDiff.Xlink, diff.Mount.RepSpec);

            // The new mount's ID is built from the xlink GUID and the parent mount's ID, in the
            // repository resolved for the xlink.
            MountPoint mount = new MountPoint(
                MountPointId.BuildForXlink(rootDiff.Xlink.GUID, diff.Mount.Id), repSpec);

            RepositoryInfo repInfo = RepositorySpecResolverProvider.Get().GetRepInfo(repSpec);
            IItemHandler itemHandler = CmConnection.Get().GetItemHandler(repSpec.Server);
            ChangesetInfo csetInfo = itemHandler.GetChangesetInfo(repInfo.Id, csetId);

            // If the server doesn't know the changeset ID, the whole fill stops with a
            // CmException.
            if (csetInfo == null)
                throw new CmException("CHANGESET_DOESNTEXIST", csetId);

            // The indexer replaces an existing entry, so seeing the same xlink mount twice keeps
            // the last branch instead of throwing as Add would.
            mBrByMount[mount] = csetInfo.BranchId;
        }

        ComparisonMethodTypes mComparisonMethod;
        System.Text.Encoding mEncoding;
    }
}
