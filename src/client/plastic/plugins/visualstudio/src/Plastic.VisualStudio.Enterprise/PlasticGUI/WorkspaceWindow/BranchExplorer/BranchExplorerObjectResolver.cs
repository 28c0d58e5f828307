/*
 * Turns a Branch Explorer draw object into the repository object details shown for it.
 * GetRepObjectInfo picks a path by the draw object's type. Regular changesets and branches are
 * fetched from the server by GUID. Labels are fetched by id and combined with the branch of the
 * changeset they are drawn on. The checkout changeset is built locally from the explorer's own
 * changeset record, and any other draw object yields null.
 */
using Codice.CM.Common;
using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public static class BranchExplorerObjectResolver
    {
        /// <summary>
        /// Returns null for a null input and for any draw type other than changeset, branch or
        /// label, such as a merge link.
        /// </summary>
        public static RepObjectInfo GetRepObjectInfo(RepositorySpec repSpec, ObjectDrawInfo objectDrawInfo)
        {
            if (objectDrawInfo == null)
                return null;

            if (objectDrawInfo is ChangesetDrawInfo)
            {
                var changesetDrawInfo = (ChangesetDrawInfo)objectDrawInfo;

                // For the checkout changeset the Tag must hold a BrExChangeset, and only the
                // repository id is asked from the server.
                if (changesetDrawInfo.IsCheckoutChangeset)
                    return GetCheckoutChangesetInfo(
                        Plastic.API.GetRepositoryInfo(repSpec),
                        (BrExChangeset)changesetDrawInfo.Tag);

                return Plastic.API.GetChangesetInfo(
                    repSpec,
                    ((ChangesetDrawInfo)objectDrawInfo).Guid);
            }

            if (objectDrawInfo is BranchDrawInfo)
            {
                return Plastic.API.GetBranchInfo(
                    repSpec,
                    ((BranchDrawInfo)objectDrawInfo).Guid);
            }

            if (objectDrawInfo is LabelDrawInfo)
            {
                LabelDrawInfo labelDrawInfo = (LabelDrawInfo)objectDrawInfo;

                // Only the first label on the shape is resolved here, so the draw object must
                // carry at least one label; BranchExplorerSelectedObjectResolver resolves every
                // label instead.
                return GetMarkerExtendedInfo(
                    labelDrawInfo,
                    Plastic.API.GetMarkerInfo(
                        repSpec, labelDrawInfo.Labels[0].Id));
            }

            return null;
        }

        /// <summary>
        /// Copies the marker fields from the server result, but takes the branch id and name from
        /// the changeset the label is drawn on rather than from the server result.
        /// </summary>
        public static MarkerExtendedInfo GetMarkerExtendedInfo(LabelDrawInfo drawInfo, MarkerInfo selectedLabel)
        {
            MarkerExtendedInfo markerExtendedInfo = new MarkerExtendedInfo();
            markerExtendedInfo.BranchId = drawInfo.Changeset.Branch.Id;
            markerExtendedInfo.BranchName = drawInfo.Changeset.Branch.Caption;
            markerExtendedInfo.Changeset = selectedLabel.Changeset;
            markerExtendedInfo.Comment = selectedLabel.Comment;
            markerExtendedInfo.FIdAcl = selectedLabel.FIdAcl;
            markerExtendedInfo.UtcTimeStamp = selectedLabel.UtcTimeStamp;
            // The GUID is looked up among the draw object's labels by id, and becomes Guid.Empty
            // when none matches.
            markerExtendedInfo.GUID = GetLabelGuid(drawInfo.Labels, selectedLabel.Id);
            markerExtendedInfo.Id = selectedLabel.Id;
            markerExtendedInfo.Name = selectedLabel.Name;
            markerExtendedInfo.Owner = selectedLabel.Owner;
            markerExtendedInfo.RepId = selectedLabel.RepId;
            return markerExtendedInfo;
        }

        /// <summary>
        /// The owner is the current user and the comment is a fixed localized text. The local
        /// timestamp is converted to UTC to fill the UtcTimeStamp field.
        /// </summary>
        static ChangesetInfo GetCheckoutChangesetInfo(RepositoryInfo repInfo, BrExChangeset checkoutBrExChangeset)
        {
            ChangesetInfo checkoutChangesetInfo = new ChangesetInfo();
            checkoutChangesetInfo.ChangesetId = checkoutBrExChangeset.Id;
            checkoutChangesetInfo.Id = checkoutBrExChangeset.ObjectId;
            checkoutChangesetInfo.GUID = checkoutBrExChangeset.Guid;
            checkoutChangesetInfo.Owner = Codice.Client.Common.UserInfo.Get().GetCurrentSEID();
            checkoutChangesetInfo.Comment = PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckoutChangesetComment);
            checkoutChangesetInfo.UtcTimeStamp = checkoutBrExChangeset.TimeStamp.ToUniversalTime();
            checkoutChangesetInfo.RepId = repInfo.Id;
            return checkoutChangesetInfo;
        }

        static System.Guid GetLabelGuid(BrExLabel[] labels, long labelId)
        {
            foreach (BrExLabel label in labels)
            {
                if (label.Id == labelId)
                    return label.Guid;
            }

            // Reached when no label in the array has the id, including when the array is empty.
            return System.Guid.Empty;
        }
    }
}
