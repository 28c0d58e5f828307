/*
 * Chooses the localized title of a merge view from the merge type and the objects involved. Get
 * rejects a null source object except for incoming merges, then dispatches on EnumMergeType to one
 * helper per type. Each helper casts the objects with as to the kind its merge type carries
 * (branch, label or changeset) and formats names or ids into the title text. Merge types not
 * listed get an empty title.
 */
using Codice.CM.Common;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeViewTitle
    {
        /// <summary>
        /// objInfo is the merge source; baseObjInfo is read only for interval and merge-to types,
        /// where it holds the interval start changeset or the destination branch.
        /// </summary>
        public static string Get(
            ObjectInfo objInfo, ObjectInfo baseObjInfo, EnumMergeType mergeType)
        {
            // The incoming merge is the one case that allows a null source, because
            // GetIncomingMergeTitle has a generic title for it.
            if (objInfo == null && mergeType != EnumMergeType.IncomingMerge)
                return string.Empty;

            switch (mergeType)
            {
                case EnumMergeType.BranchLabelMerge:
                    return GetBranchLabelMergeTitle(objInfo);
                case EnumMergeType.ChangesetIntervalCherryPick:
                    return GetChangesetIntervalCherryPickTitle(objInfo, baseObjInfo);
                case EnumMergeType.BranchCherryPick:
                    return GetBranchCherryPickTitle(objInfo);
                case EnumMergeType.ChangesetCherryPick:
                    return GetChangesetCherryPickTitle(objInfo);
                case EnumMergeType.LabelMerge:
                    return GetLabelMergeTitle(objInfo);
                case EnumMergeType.CherrypickSubtractiveMerge:
                    return GetChangesetSubtractiveMergeTitle(objInfo);
                case EnumMergeType.IntervalCherrypickSubtractiveMerge:
                    return GetIntervalCherrypickSubtractiveMergeTitle(objInfo, baseObjInfo);
                case EnumMergeType.ChangesetMerge:
                    return GetChangesetMergeTitle(objInfo);
                case EnumMergeType.BranchMergeTo:
                    return GetBranchMergeToTitle(objInfo, baseObjInfo);
                case EnumMergeType.LabelMergeTo:
                    return GetLabelMergeToTitle(objInfo, baseObjInfo);
                case EnumMergeType.ChangesetMergeTo:
                    return GetChangesetMergeToTitle(objInfo, baseObjInfo);
                case EnumMergeType.IncomingMerge:
                    return GetIncomingMergeTitle(objInfo);
            }

            // Reached for merge types without a case above.
            return string.Empty;
        }

        /// <summary>
        /// Without a branch the generic incoming-changes title is used; otherwise objInfo must be a
        /// BranchInfo whose name goes into the title.
        /// </summary>
        public static string GetIncomingMergeTitle(ObjectInfo objInfo)
        {
            if (objInfo == null)
                return PlasticLocalization.GetString(PlasticLocalization.Name.IncomingChangesViewTitle);

            return PlasticLocalization.GetString(
                 PlasticLocalization.Name.IncomingChangesTitle,
                (objInfo as BranchInfo).BranchName);
        }

        /// <summary>
        /// Despite the BranchLabelMerge type, the title reads the source as a BranchInfo.
        /// </summary>
        static string GetBranchLabelMergeTitle(ObjectInfo objInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeBranch,
                (objInfo as BranchInfo).BranchName);
        }

        /// <summary>
        /// Both objects must be ChangesetInfo; the source id and the base id are passed in that
        /// order.
        /// </summary>
        static string GetChangesetIntervalCherryPickTitle(ObjectInfo objInfo, ObjectInfo baseObjInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.ChangesetIntervalCherryPick,
                (objInfo as ChangesetInfo).ChangesetId,
                (baseObjInfo as ChangesetInfo).ChangesetId);
        }

        static string GetBranchCherryPickTitle(ObjectInfo objInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.BranchCherryPick,
                (objInfo as BranchInfo).BranchName);
        }

        /// <summary>
        /// A negative changeset id is titled with the ApplyShelve text using its negated value,
        /// e.g. -7 shows 7; zero and positive ids use the cherry-pick text.
        /// </summary>
        static string GetChangesetCherryPickTitle(ObjectInfo objInfo)
        {
            long csetId = (objInfo as ChangesetInfo).ChangesetId;

            if (csetId < 0)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.ApplyShelve,
                    -csetId);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.ChangesetCherryPick,
                csetId);
        }

        /// <summary>
        /// Labels arrive as MarkerInfo, and their Name fills the title.
        /// </summary>
        static string GetLabelMergeTitle(ObjectInfo objInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.LabelMerge,
                (objInfo as MarkerInfo).Name);
        }

        static string GetChangesetSubtractiveMergeTitle(ObjectInfo objInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.CherrypickSubtractiveMerge,
                (objInfo as ChangesetInfo).ChangesetId);
        }

        /// <summary>
        /// Same argument shape as the interval cherry pick: source changeset id, then base
        /// changeset id.
        /// </summary>
        static string GetIntervalCherrypickSubtractiveMergeTitle(ObjectInfo objInfo, ObjectInfo baseObjInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.IntervalCherrypickSubtractiveMerge,
                (objInfo as ChangesetInfo).ChangesetId,
                (baseObjInfo as ChangesetInfo).ChangesetId);
        }

        static string GetChangesetMergeTitle(ObjectInfo objInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.ChangesetMerge,
                (objInfo as ChangesetInfo).ChangesetId);
        }

        /// <summary>
        /// Source and destination are both branches for this type.
        /// </summary>
        static string GetBranchMergeToTitle(ObjectInfo objInfo, ObjectInfo baseObjInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.BranchMergeTo,
                (objInfo as BranchInfo).BranchName,
                (baseObjInfo as BranchInfo).BranchName);
        }

        /// <summary>
        /// Label source with a branch destination, so the two objects are cast to different types.
        /// </summary>
        static string GetLabelMergeToTitle(ObjectInfo objInfo, ObjectInfo baseObjInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.LabelMergeTo,
                (objInfo as MarkerInfo).Name,
                (baseObjInfo as BranchInfo).BranchName);
        }

        /// <summary>
        /// Changeset source with a branch destination.
        /// </summary>
        static string GetChangesetMergeToTitle(ObjectInfo objInfo, ObjectInfo baseObjInfo)
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.ChangesetMergeTo,
                (objInfo as ChangesetInfo).ChangesetId,
                (baseObjInfo as BranchInfo).BranchName);
        }
    }
}
