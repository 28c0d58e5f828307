/*
 * Remembers which changesets have been explored, by GUID. Add ignores null, Contains reports null
 * as absent, and Reset forgets everything.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Diff.Type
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

        /// <summary>
        /// Adding the same changeset twice stores its GUID once.
        /// </summary>
        readonly HashSet<Guid> mExploredChangesetGuids = new HashSet<Guid>();
    }
}
