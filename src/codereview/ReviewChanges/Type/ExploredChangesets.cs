/*
 * Remembers which changesets have been explored, keyed by changeset GUID, so different
 * ChangesetInfo objects for the same changeset count once. Add ignores null, Contains reports null
 * as absent, and Reset forgets all entries.
 */
using Codice.CM.Common;

using System;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public class ExploredChangesets
    {
        public void Reset()
        {
            mExploredChangesetGuids.Clear();
        }

        public void Add(ChangesetInfo csetInfo)
        {
            if (csetInfo == null)
                return;

            mExploredChangesetGuids.Add(csetInfo.GUID);
        }

        public bool Contains(ChangesetInfo csetInfo)
        {
            if (csetInfo == null)
                return false;

            return mExploredChangesetGuids.Contains(csetInfo.GUID);
        }

        readonly HashSet<Guid> mExploredChangesetGuids = new HashSet<Guid>();
    }
}
