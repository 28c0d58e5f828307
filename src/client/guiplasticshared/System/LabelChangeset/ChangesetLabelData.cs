/*
 * Carries a request to label a changeset from the dialog to the validation step, which reads its
 * internal fields and may fill its xlink list. Both constructors start Result as false.
 */
using System.Collections.Generic;

using Codice.Client.Commands.Xlinks;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    public class ChangesetLabelData
    {
        public ChangesetLabelData()
        {
            Result = false;
        }

        public ChangesetLabelData(
            RepositorySpec repSpec,
            string labelName,
            long changesetId,
            string comments,
            bool labelAllXlinks,
            List<ClientXlink> xlinksToLabel)
        {
            Result = false;
            RepSpec = repSpec;
            LabelName = labelName;
            ChangesetId = changesetId;
            Comments = comments;
            LabelAllXlinks = labelAllXlinks;
            XlinksToLabel = xlinksToLabel;
        }

        public bool Result;
        internal RepositorySpec RepSpec;
        internal string LabelName;
        internal long ChangesetId;
        internal string Comments;

        /// <summary>
        /// This list may be null. Validation fetches the xlinks of the changeset tree into it when
        /// LabelAllXlinks is set and the list is still null.
        /// </summary>
        public List<ClientXlink> XlinksToLabel;
        internal bool LabelAllXlinks;
    }
}
