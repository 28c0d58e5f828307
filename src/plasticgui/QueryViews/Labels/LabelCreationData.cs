/*
 * Holds what the label creation dialog collects. Result starts false in both constructors, and
 * CreateLabel does nothing unless Result has been set to true.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands.Xlinks;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    public class LabelCreationData
    {
        public bool Result;

        internal RepositorySpec RepSpec;
        internal long ChangesetId;
        internal string LabelName;
        internal string Comments;
        internal bool SwitchToLabel;
        /// <summary>
        /// When this is null and LabelAllXlinks is set, validation or CreateLabel fills it from the
        /// xlinks of the changeset tree, and later steps on the same instance reuse that list.
        /// </summary>
        public List<ClientXlink> XlinksToLabel;
        internal bool LabelAllXlinks;

        public LabelCreationData()
        {
            Result = false;
        }

        public LabelCreationData(
            RepositorySpec repSpec,
            long changesetId,
            string labelName,
            string comments,
            bool switchTo,
            bool labelAllXlinks,
            List<ClientXlink> xlinksToLabel)
        {
            Result = false;

            RepSpec = repSpec;
            ChangesetId = changesetId;
            LabelName = labelName;
            Comments = comments;
            SwitchToLabel = switchTo;

            LabelAllXlinks = labelAllXlinks;
            XlinksToLabel = xlinksToLabel;
        }
    }
}
