// Stand-in for OutOfDateUpdate of the client core (Codice.Client.GameUI.Update), which is not part of this project.
using System;
using System.Collections.Generic;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.BaseCommands.Triggers;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Update.Partial;

using Codice.CM.Common.Partial;

namespace Codice.Client.GameUI.Update
{
    public class OutOfDateUpdate
    {
        public OutOfDateUpdate(
            WorkspaceInfo wkInfo,
            IUpdateDownloader downloader,
            PartialUpdateTriggerRunner triggerRunner,
            UpdateProgress progress,
            MergeSolvedFileConflicts solvedFileConflicts,
            IToolLauncher xMergeLauncher)
        {
        }

        public List<OutOfDateItemsByMount> Run(
            List<OutOfDateItemsByMount> outOfDateItems,
            List<GluonFileConflict> fileConflicts,
            MergeContributorType contributorType)
        {
            throw new NotSupportedException("partial update is not stood in");
        }
    }
}
