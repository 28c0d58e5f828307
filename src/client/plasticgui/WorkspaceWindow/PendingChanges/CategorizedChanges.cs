/*
 * Holds pending changes split into four buckets. Each list is created with the instance and its
 * field is readonly, so it is never null.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class CategorizedChanges
    {
        public readonly List<ChangeInfo> Added =
            new List<ChangeInfo>();
        public readonly List<ChangeInfo> Deleted =
            new List<ChangeInfo>();
        public readonly List<ChangeInfo> Changed =
            new List<ChangeInfo>();
        public readonly List<ChangeInfo> Moved =
            new List<ChangeInfo>();
    }
}
