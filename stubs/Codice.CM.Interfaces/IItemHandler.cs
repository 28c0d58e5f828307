// Stand-in for IItemHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.CM.Interfaces
{
    public interface IItemHandler
    {
        bool DeleteChangeset(RepId repId, long changesetId);

        Guid[] GetObjectGuids(RepId id, long[] branchIdsArray);

        ChangesetInfo GetChangesetInfo(RepId id, long csId);

        List<ChangesetInfo> GetChangesetsInfo(RepId id, List<long> csetIds);

        void UpdateObject(RepId id, RepObjectInfo repObject);

        ChangesetInfo GetParentChangesetForBranch(RepId repId, long branchId);

        RevisionInfo GetRevisionInfo(RepId repId, long fileRevId);

        List<RevisionInfo> GetRevisionsInfo(RepId repId, List<long> revisionIds);

        ChildItem[] GetRevisionChildren(RepId repId, long revisionId);

        LockRule GetLockRule(string name);

        void AddLockRule(RepId id, string newRule, bool bDryRun);
    }
}
