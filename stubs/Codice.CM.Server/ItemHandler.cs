// Stand-in for the repository server's item handler (Codice.CM.Server): answers from the in-process store.
using System.Collections.Generic;
using System;
using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.Client.Commands;

namespace Codice.CM.Server
{
    public class ItemHandler : IItemHandler
    {
        public ItemHandler(string server)
        {
            mServer = server;
        }

        public Guid[] GetObjectGuids(RepId id, long[] branchIdsArray)
        {
            RepositoryData repository = GetRepository(id);

            Guid[] result = new Guid[branchIdsArray.Length];
            for (int i = 0; i < branchIdsArray.Length; i++)
            {
                RepObjectInfo repObject = repository.FindObject(branchIdsArray[i]);
                result[i] = repObject == null ? Guid.Empty : repObject.GUID;
            }
            return result;
        }

        public ChangesetInfo GetChangesetInfo(RepId id, long csId)
        {
            if (csId < 0)
                return GetRepository(id).GetShelve(csId).Info;

            return GetRepository(id).GetChangeset(csId);
        }

        public List<ChangesetInfo> GetChangesetsInfo(RepId id, List<long> csetIds)
        {
            RepositoryData repository = GetRepository(id);

            List<ChangesetInfo> result = new List<ChangesetInfo>();
            foreach (long csetId in csetIds)
                result.Add(repository.GetChangeset(csetId));
            return result;
        }

        RepositoryData GetRepository(RepId repId)
        {
            return RepositoryServer.Get().GetRepository(mServer, repId);
        }

        // The bytes the revisions downloaded so far had (there is no connection to count them on).
        public static ulong GetRecvBytes()
        {
            lock (mRecvLock)
                return mRecvBytes;
        }

        public static void AddRecvBytes(ulong bytes)
        {
            lock (mRecvLock)
                mRecvBytes += bytes;
        }

        static ulong mRecvBytes;
        static readonly object mRecvLock = new object();

        readonly string mServer;

        public bool DeleteChangeset(RepId repId, long changesetId)
        {
            GetRepository(repId).DeleteChangeset(changesetId);
            return true;
        }

        public void UpdateObject(RepId id, RepObjectInfo repObject)
        {
            RepObjectInfo stored = GetRepository(id).FindObject(repObject.Id);
            if (stored == null)
                throw new InvalidOperationException(string.Format("The object {0} does not exist.", repObject.Id));

            stored.Comment = repObject.Comment;
        }

        public ChangesetInfo GetParentChangesetForBranch(RepId repId, long branchId)
        {
            RepositoryData repository = GetRepository(repId);
            List<ChangesetInfo> changesets = repository.GetBranchChangesets(branchId);
            long parentId = changesets.Count == 0 ?
                repository.GetBranch(branchId).Changeset : changesets[0].ParentId;

            return parentId < 0 ? null : repository.GetChangeset(parentId);
        }

        // A negative id (the parent of a first revision) names no revision.
        public RevisionInfo GetRevisionInfo(RepId repId, long fileRevId)
        {
            if (fileRevId < 0)
                return null;

            return GetRepository(repId).FindRevision(fileRevId);
        }

        public List<RevisionInfo> GetRevisionsInfo(RepId repId, List<long> revisionIds)
        {
            return revisionIds.ConvertAll(revisionId => GetRepository(repId).GetRevision(revisionId));
        }

        public ChildItem[] GetRevisionChildren(RepId repId, long revisionId)
        {
            return GetRepository(repId).GetDirectoryChildren(revisionId);
        }

        public LockRule GetLockRule(string name)
        {
            LockRule result = new LockRule();
            result.Rules = string.Join(Environment.NewLine, LockRules.GetRules(name));
            return result;
        }

        public void AddLockRule(RepId id, string newRule, bool bDryRun)
        {
            string repositoryName = GetRepository(id).Info.Name;

            if (!bDryRun)
                LockRules.AddRule(repositoryName, newRule);
        }
    }
}
