// Stand-in for the product's repository server (Codice.CM.Server): the branches, changesets (with their
// trees) and labels of one repository.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Tree;
using Codice.Client.Commands;

namespace Codice.CM.Server
{
    public class RepositoryData
    {
        public const string MAIN_BRANCH = "/main";

        public readonly RepositoryInfo Info;

        public RepositoryData(RepositoryInfo info, string owner)
        {
            Info = info;

            BranchInfo main = NewBranch(MAIN_BRANCH, -1, 0, string.Empty, owner);

            RevisionInfo root = new RevisionInfo();
            root.Id = NextId();
            root.ItemId = NextId();
            root.Type = EnumRevisionType.Directory;
            root.Owner = new SEID(owner);
            root.LocalTimeStamp = main.LocalTimeStamp;
            root.RepId = info.Id;
            root.BranchId = main.Id;
            root.GUID = FirstRootGuid;

            Dictionary<string, RevisionInfo> rootTree = new Dictionary<string, RevisionInfo>();
            rootTree.Add("/", root);

            NewChangeset(main, -1, string.Empty, owner, new ChangesetTree(rootTree)).GUID = FirstChangesetGuid;
        }

        public BranchInfo CreateBranch(string fullBranchName, long changeset, string comment, string owner)
        {
            lock (mLock)
            {
                if (FindBranch(fullBranchName) != null)
                    throw new InvalidOperationException(string.Format(
                        "The branch '{0}' already exists in the repository '{1}'.",
                        fullBranchName, Info.Name));

                int separator = fullBranchName.LastIndexOf('/');
                if (separator <= 0 || separator == fullBranchName.Length - 1)
                    throw new InvalidOperationException(string.Format(
                        "'{0}' is not a child branch name (/parent/child).", fullBranchName));

                BranchInfo parent = GetBranch(fullBranchName.Substring(0, separator));

                long baseChangeset = changeset == -1 ? parent.Changeset : changeset;
                GetChangeset(baseChangeset);

                return NewBranch(fullBranchName, parent.Id, baseChangeset, comment, owner);
            }
        }

        public MarkerInfo CreateLabel(string labelName, long changeset, string comment, string owner)
        {
            lock (mLock)
            {
                if (mLabels.Exists(label => label.Name == labelName))
                    throw new InvalidOperationException(string.Format(
                        "The label '{0}' already exists in the repository '{1}'.",
                        labelName, Info.Name));

                GetChangeset(changeset);

                MarkerInfo result = new MarkerInfo();
                result.Id = NextId();
                result.GUID = Guid.NewGuid();
                result.Name = labelName;
                result.Changeset = changeset;
                result.Comment = comment;
                result.Owner = new SEID(owner);
                result.LocalTimeStamp = DateTime.Now;
                result.RepId = Info.Id;

                mLabels.Add(result);
                return result;
            }
        }

        public MarkerInfo GetLabel(string labelName)
        {
            lock (mLock)
            {
                MarkerInfo result = mLabels.Find(label => label.Name == labelName);

                if (result == null)
                    throw new InvalidOperationException(string.Format(
                        "The label '{0}' does not exist in the repository '{1}'.",
                        labelName, Info.Name));

                return result;
            }
        }

        public MarkerInfo FindLabel(string labelName)
        {
            lock (mLock)
            {
                return mLabels.Find(label => label.Name == labelName);
            }
        }

        public void DeleteLabel(long labelId)
        {
            lock (mLock)
            {
                if (mLabels.RemoveAll(label => label.Id == labelId) == 0)
                    throw new InvalidOperationException(string.Format(
                        "The label {0} does not exist in the repository '{1}'.", labelId, Info.Name));

                mAttributeRealizations.RemoveAll(realization => realization.SourceObject.Id == labelId);
            }
        }

        public BranchInfo FindBranch(string fullBranchName)
        {
            lock (mLock)
            {
                return mBranches.Find(branch => branch.Name == fullBranchName);
            }
        }

        public BranchInfo GetBranch(string fullBranchName)
        {
            BranchInfo result = FindBranch(fullBranchName);

            if (result == null)
                throw new InvalidOperationException(string.Format(
                    "The branch '{0}' does not exist in the repository '{1}'.",
                    fullBranchName, Info.Name));

            return result;
        }

        public BranchInfo GetBranch(long branchId)
        {
            lock (mLock)
            {
                BranchInfo result = mBranches.Find(branch => branch.Id == branchId);

                if (result == null)
                    throw new InvalidOperationException(string.Format(
                        "The branch {0} does not exist in the repository '{1}'.", branchId, Info.Name));

                return result;
            }
        }

        public BranchInfo GetBranch(Guid guid)
        {
            lock (mLock)
            {
                return mBranches.Find(branch => branch.GUID == guid);
            }
        }

        public ChangesetInfo GetChangeset(long changesetId)
        {
            lock (mLock)
            {
                ChangesetInfo result = mChangesets.Find(cset => cset.ChangesetId == changesetId);

                if (result == null)
                    throw new InvalidOperationException(string.Format(
                        "The changeset {0} does not exist in the repository '{1}'.",
                        changesetId, Info.Name));

                return result;
            }
        }

        public ChangesetInfo GetChangeset(Guid guid)
        {
            lock (mLock)
            {
                return mChangesets.Find(cset => cset.GUID == guid);
            }
        }

        // A merge checked in: the changeset has the merged source as a second parent.
        public void AddMergeLink(long changesetId, long sourceChangesetId)
        {
            lock (mLock)
            {
                if (!mMergeSources.ContainsKey(changesetId))
                    mMergeSources[changesetId] = new List<long>();

                mMergeSources[changesetId].Add(sourceChangesetId);
            }
        }

        public List<long> GetMergeSources(long changesetId)
        {
            lock (mLock)
            {
                List<long> result;
                return mMergeSources.TryGetValue(changesetId, out result) ? new List<long>(result) : new List<long>();
            }
        }

        public ChangesetTree GetTree(long changesetId)
        {
            lock (mLock)
            {
                return mTrees[changesetId];
            }
        }

        public List<ChangesetInfo> GetBranchChangesets(long branchId)
        {
            lock (mLock)
            {
                return mChangesets.FindAll(cset => cset.BranchId == branchId);
            }
        }

        // A replicated changeset keeps its GUID, comment, owner and tree; its branch is created
        // (with the same GUID) when missing.
        public void ImportChangeset(RepositoryData source, BranchInfo sourceBranch, ChangesetInfo changeset)
        {
            lock (mLock)
            {
                if (GetChangeset(changeset.GUID) != null)
                    return;

                BranchInfo branch = GetBranch(sourceBranch.GUID) ?? FindBranch(sourceBranch.Name);
                if (branch == null)
                {
                    branch = NewBranch(sourceBranch.Name, -1, -1, sourceBranch.Comment, sourceBranch.Owner.Data);
                    branch.GUID = sourceBranch.GUID;
                }

                Dictionary<string, RevisionInfo> tree = new Dictionary<string, RevisionInfo>();
                foreach (KeyValuePair<string, RevisionInfo> entry in
                    source.GetTree(changeset.ChangesetId).GetRevisionsByPath())
                    tree[entry.Key] = ImportRevision(source, entry.Value, branch.Id);

                ChangesetInfo imported = NewChangeset(
                    branch, branch.Changeset, changeset.Comment, changeset.Owner.Data, new ChangesetTree(tree));
                imported.GUID = changeset.GUID;
            }
        }

        // A replicated revision keeps its GUID; one not here yet gets an id of this repository and its data.
        RevisionInfo ImportRevision(RepositoryData source, RevisionInfo revision, long branchId)
        {
            RevisionInfo result = FindRevision(revision.GUID);
            if (result != null)
                return result;

            RevisionInfo previous = revision.ParentId <= 0 ? null :
                FindRevision(source.GetRevision(revision.ParentId).GUID);
            result = NewRevision(previous == null ? NextId() : previous.ItemId,
                revision.Type, mChangesets.Count, revision.Owner.Data);
            result.GUID = revision.GUID;
            result.ParentId = previous == null ? -1 : previous.Id;
            result.BranchId = branchId;
            result.Size = revision.Size;
            result.Hash = revision.Hash;
            mContents[result.Id] = source.GetContent(revision.Id);
            return result;
        }

        RevisionInfo FindRevision(Guid guid)
        {
            foreach (ChangesetTree tree in mTrees.Values)
            {
                foreach (RevisionInfo revision in tree.GetRevisionsByPath().Values)
                {
                    if (revision.GUID == guid)
                        return revision;
                }
            }
            return null;
        }

        // The objects replicated remember their source.
        public void AddReplicationLog(long branchId, RepositoryInfo source, List<long> replicatedObjectIds)
        {
            ReplicationLogEntryInfo entry = new ReplicationLogEntryInfo();
            entry.BranchId = branchId;
            entry.Source = new ReplicationSourceInfo();
            entry.Source.RepositoryName = source.Name;
            entry.Source.Server = source.Server;
            entry.Date = DateTime.Now;

            lock (mLock)
            {
                mReplicationLogs.Add(entry);
                foreach (long objectId in replicatedObjectIds)
                    mReplicationSources[objectId] = entry.Source;
            }
        }

        public ReplicationSourceInfo GetReplicationSource(long objectId)
        {
            lock (mLock)
            {
                ReplicationSourceInfo result;
                mReplicationSources.TryGetValue(objectId, out result);
                return result;
            }
        }

        // Oldest first.
        public List<ReplicationLogEntryInfo> GetReplicationLogs()
        {
            lock (mLock)
                return new List<ReplicationLogEntryInfo>(mReplicationLogs);
        }

        public RevisionInfo GetRevision(long revisionId)
        {
            lock (mLock)
            {
                foreach (ChangesetTree tree in mTrees.Values)
                {
                    RevisionInfo result = tree.FindRevision(revisionId);
                    if (result != null)
                        return result;
                }
            }

            throw new InvalidOperationException(string.Format(
                "The revision {0} does not exist in the repository '{1}'.", revisionId, Info.Name));
        }

        public bool IsBranchEmpty(long branchId)
        {
            lock (mLock)
            {
                return !mChangesets.Exists(cset => cset.BranchId == branchId);
            }
        }

        public BranchInfo RenameBranch(long branchId, string newShortName)
        {
            lock (mLock)
            {
                BranchInfo branch = GetBranch(branchId);
                string oldName = branch.Name;
                string newName = oldName.Substring(0, oldName.LastIndexOf('/') + 1) + newShortName;

                if (FindBranch(newName) != null)
                    throw new InvalidOperationException(string.Format(
                        "The branch '{0}' already exists in the repository '{1}'.", newName, Info.Name));

                foreach (BranchInfo candidate in mBranches)
                {
                    if (candidate.Name == oldName || candidate.Name.StartsWith(oldName + "/"))
                        candidate.Name = newName + candidate.Name.Substring(oldName.Length);
                }

                return branch;
            }
        }

        // Only an empty branch without child branches can be deleted; /main never.
        public void DeleteBranch(long branchId)
        {
            lock (mLock)
            {
                BranchInfo branch = GetBranch(branchId);

                if (branch.Name == MAIN_BRANCH || !IsBranchEmpty(branchId) ||
                    mBranches.Exists(child => child.ParentBranchId == branchId))
                    throw new InvalidOperationException(string.Format(
                        "The branch '{0}' can't be deleted because it has changesets or child branches.",
                        branch.Name));

                mBranches.Remove(branch);
                mHiddenBranchIds.Remove(branchId);
            }
        }

        public void SetBranchHidden(long branchId, bool bHidden)
        {
            lock (mLock)
            {
                GetBranch(branchId);

                if (bHidden)
                    mHiddenBranchIds.Add(branchId);
                else
                    mHiddenBranchIds.Remove(branchId);
            }
        }

        public bool IsBranchHidden(long branchId)
        {
            lock (mLock)
            {
                return mHiddenBranchIds.Contains(branchId);
            }
        }

        // Moves a changeset and the ones after it on its branch to an empty branch.
        public void MoveChangeset(long changesetId, long dstBranchId)
        {
            lock (mLock)
            {
                ChangesetInfo changeset = GetChangeset(changesetId);
                BranchInfo src = GetBranch(changeset.BranchId);
                BranchInfo dst = GetBranch(dstBranchId);

                if (changeset.ParentId == -1 || !IsBranchEmpty(dstBranchId))
                    throw new InvalidOperationException(string.Format(
                        "The changeset {0} can't be moved to '{1}': only a changeset with a parent can be moved, " +
                        "to an empty branch.", changesetId, dst.Name));

                foreach (ChangesetInfo moved in mChangesets.FindAll(
                    cset => cset.BranchId == src.Id && cset.ChangesetId >= changesetId))
                    moved.BranchId = dst.Id;

                dst.Changeset = src.Changeset;
                src.Changeset = changeset.ParentId;
            }
        }

        public MarkerInfo RenameLabel(long labelId, string newName)
        {
            lock (mLock)
            {
                if (FindLabel(newName) != null)
                    throw new InvalidOperationException(string.Format(
                        "The label '{0}' already exists in the repository '{1}'.", newName, Info.Name));

                MarkerInfo label = mLabels.Find(candidate => candidate.Id == labelId);
                if (label == null)
                    throw new InvalidOperationException(string.Format(
                        "The label {0} does not exist in the repository '{1}'.", labelId, Info.Name));

                label.Name = newName;
                return label;
            }
        }

        public List<RepObjectInfo> GetObjects(string objectType)
        {
            lock (mLock)
            {
                // Only the object types listed below are answered here, and any other type throws
                // NotSupportedException, unlike the real server's find, which also answers queries
                // such as find revision and find merge.
                switch (objectType)
                {
                    case "branch":
                        return new List<RepObjectInfo>(mBranches);
                    case "changeset":
                        return new List<RepObjectInfo>(mChangesets);
                    case "label":
                        return new List<RepObjectInfo>(mLabels);
                    case "shelve":
                        return mShelves.ConvertAll(shelve => (RepObjectInfo)shelve.Info);
                    case "removed":
                        return GetRemovedItems();
                    case "attributetype":
                        return new List<RepObjectInfo>(mAttributes);
                    case "moved":
                        return GetMovesAndRemovals(true);
                    case "review":
                        return CodeReviewStore.Get().GetReviews(Info).ConvertAll(review => (RepObjectInfo)review);
                }

                throw new NotSupportedException(string.Format(
                    "find {0} is not stood in", objectType));
            }
        }

        public RepObjectInfo FindObject(long objectId)
        {
            lock (mLock)
            {
                foreach (RepObjectInfo repObject in GetAllObjects())
                {
                    if (repObject.Id == objectId)
                        return repObject;
                }
                return null;
            }
        }

        public void DeleteChangeset(long changesetId)
        {
            lock (mLock)
            {
                ShelveData shelve = mShelves.Find(candidate => candidate.Info.ChangesetId == changesetId);
                if (shelve != null)
                {
                    mShelves.Remove(shelve);
                    return;
                }

                ChangesetInfo changeset = GetChangeset(changesetId);

                if (changeset.ParentId == -1 ||
                    mChangesets.Exists(child => child.ParentId == changesetId) ||
                    mBranches.Exists(branch => branch.Changeset == changesetId && branch.Id != changeset.BranchId))
                    throw new InvalidOperationException(string.Format(
                        "The changeset {0} can't be deleted because other changesets or branches start from it.",
                        changesetId));

                mChangesets.Remove(changeset);
                mTrees.Remove(changesetId);
                GetBranch(changeset.BranchId).Changeset = changeset.ParentId;
            }
        }

        public AttributeInfo CreateAttribute(string name, string comment, string owner)
        {
            lock (mLock)
            {
                if (FindAttribute(name) != null)
                    throw new InvalidOperationException(string.Format(
                        "The attribute {0} already exists in the repository '{1}'.", name, Info.Name));

                AttributeInfo result = new AttributeInfo();
                result.Id = NextId();
                result.GUID = Guid.NewGuid();
                result.Name = name;
                result.Comment = comment;
                result.Owner = new SEID(owner);
                result.LocalTimeStamp = DateTime.Now;
                result.RepId = Info.Id;

                mAttributes.Add(result);
                return result;
            }
        }

        public AttributeInfo FindAttribute(string name)
        {
            lock (mLock)
            {
                return mAttributes.Find(attribute => attribute.Name == name);
            }
        }

        public AttributeInfo GetAttribute(long attributeId)
        {
            lock (mLock)
            {
                AttributeInfo result = mAttributes.Find(attribute => attribute.Id == attributeId);

                if (result == null)
                    throw new InvalidOperationException(string.Format(
                        "The attribute {0} does not exist in the repository '{1}'.", attributeId, Info.Name));

                return result;
            }
        }

        public void RenameAttribute(long attributeId, string newName)
        {
            lock (mLock)
            {
                if (FindAttribute(newName) != null)
                    throw new InvalidOperationException(string.Format(
                        "The attribute {0} already exists in the repository '{1}'.", newName, Info.Name));

                GetAttribute(attributeId).Name = newName;

                foreach (AttributeRealizationInfo realization in mAttributeRealizations)
                {
                    if (realization.IdAttribute == attributeId)
                        realization.AttributeName = newName;
                }
            }
        }

        public void DeleteAttribute(long attributeId)
        {
            lock (mLock)
            {
                mAttributes.Remove(GetAttribute(attributeId));
                mAttributeRealizations.RemoveAll(realization => realization.IdAttribute == attributeId);
            }
        }

        public void SetAttributeValue(long attributeId, long objectId, string value)
        {
            lock (mLock)
            {
                AttributeInfo attribute = GetAttribute(attributeId);

                RepObjectInfo repObject = FindObject(objectId);
                if (repObject == null)
                    throw new InvalidOperationException(string.Format(
                        "The object {0} does not exist in the repository '{1}'.", objectId, Info.Name));

                AttributeRealizationInfo result = mAttributeRealizations.Find(realization =>
                    realization.IdAttribute == attributeId && realization.SourceObject.Id == objectId);

                if (result == null)
                {
                    result = new AttributeRealizationInfo();
                    result.RepId = Info.Id;
                    result.IdAttribute = attributeId;
                    result.SourceObject = new ObjectInfo();
                    result.SourceObject.Id = objectId;
                    mAttributeRealizations.Add(result);
                }

                result.AttributeName = attribute.Name;
                result.Value = value;
            }
        }

        public List<AttributeRealizationInfo> GetAttributeValues(List<long> objectIds)
        {
            lock (mLock)
            {
                return mAttributeRealizations.FindAll(realization =>
                    objectIds.Contains(realization.SourceObject.Id));
            }
        }

        public void DeleteAttributeValue(long objectId, long attributeId)
        {
            lock (mLock)
            {
                mAttributeRealizations.RemoveAll(realization =>
                    realization.IdAttribute == attributeId && realization.SourceObject.Id == objectId);
            }
        }

        public List<string> GetValuesOfAttribute(string attributeName)
        {
            lock (mLock)
            {
                List<string> result = new List<string>();
                foreach (AttributeRealizationInfo realization in mAttributeRealizations)
                {
                    if (realization.AttributeName == attributeName && !result.Contains(realization.Value))
                        result.Add(realization.Value);
                }
                return result;
            }
        }

        IEnumerable<RepObjectInfo> GetAllObjects()
        {
            foreach (BranchInfo branch in mBranches)
                yield return branch;
            foreach (ChangesetInfo changeset in mChangesets)
                yield return changeset;
            foreach (MarkerInfo label in mLabels)
                yield return label;
        }

        BranchInfo NewBranch(string name, long parentBranchId, long changeset, string comment, string owner)
        {
            BranchInfo result = new BranchInfo();
            result.Id = NextId();
            result.GUID = Guid.NewGuid();
            result.Name = name;
            result.ParentBranchId = parentBranchId;
            result.Changeset = changeset;
            result.Comment = comment;
            result.Owner = new SEID(owner);
            result.LocalTimeStamp = DateTime.Now;
            result.RepId = Info.Id;

            mBranches.Add(result);
            return result;
        }

        ChangesetInfo NewChangeset(BranchInfo branch, long parentId, string comment, string owner, ChangesetTree tree)
        {
            ChangesetInfo result = new ChangesetInfo();
            result.Id = NextId();
            result.GUID = Guid.NewGuid();
            result.ChangesetId = mChangesets.Count;
            result.BranchId = branch.Id;
            result.ParentId = parentId;
            result.Comment = comment;
            result.Owner = new SEID(owner);
            result.LocalTimeStamp = DateTime.Now;
            result.RepId = Info.Id;

            mChangesets.Add(result);
            mTrees.Add(result.ChangesetId, tree);
            branch.Changeset = result.ChangesetId;
            return result;
        }

        // New revisions for the new contents (null: a directory) and the new xlinks (a directory revision whose
        // xlink names the target repository and changeset).
        public ChangesetInfo Checkin(
            BranchInfo branch, string comment, string owner,
            Dictionary<string, RevisionInfo> tree, Dictionary<string, byte[]> newContents,
            Dictionary<string, Xlink> newXlinks = null)
        {
            lock (mLock)
            {
                long changesetId = mChangesets.Count;

                foreach (KeyValuePair<string, byte[]> content in newContents)
                {
                    RevisionInfo revision = NewTreeRevision(branch, owner, changesetId, tree, content.Key,
                        content.Value == null ? EnumRevisionType.Directory : EnumRevisionType.Text);
                    revision.Size = content.Value == null ? 0 : content.Value.Length;
                    mContents[revision.Id] = content.Value;
                }

                foreach (KeyValuePair<string, Xlink> xlink in
                    newXlinks ?? new Dictionary<string, Xlink>())
                {
                    mXlinks[NewTreeRevision(branch, owner, changesetId, tree, xlink.Key,
                        EnumRevisionType.Directory).Id] = xlink.Value;
                }

                return NewChangeset(branch, branch.Changeset, comment, owner, new ChangesetTree(tree));
            }
        }

        RevisionInfo NewTreeRevision(BranchInfo branch, string owner, long changesetId,
            Dictionary<string, RevisionInfo> tree, string path, EnumRevisionType type)
        {
            RevisionInfo previous = tree.ContainsKey(path) ? tree[path] : null;
            RevisionInfo result = NewRevision(previous == null ? NextId() : previous.ItemId, type, changesetId, owner);
            result.ParentId = previous == null ? -1 : previous.Id;
            result.BranchId = branch.Id;
            tree[path] = result;
            return result;
        }

        // The xlink a directory revision is, or null.
        public Xlink GetXlink(long revisionId)
        {
            lock (mLock)
            {
                Xlink result;
                return mXlinks.TryGetValue(revisionId, out result) ? result : null;
            }
        }

        public ShelveData CreateShelve(
            long baseChangeset, string comment, string owner, Dictionary<string, byte[]> contents)
        {
            lock (mLock)
            {
                ShelveData result = new ShelveData();
                result.Info = new ChangesetInfo();
                result.Info.Id = NextId();
                result.Info.GUID = Guid.NewGuid();
                result.Info.ChangesetId = -(mShelves.Count + 1);
                result.Info.BranchId = GetChangeset(baseChangeset).BranchId;
                result.Info.ParentId = baseChangeset;
                result.Info.Comment = comment;
                result.Info.Owner = owner;
                result.Info.LocalTimeStamp = DateTime.Now;
                result.Info.RepId = Info.Id;
                result.BaseChangeset = baseChangeset;
                result.Contents = contents;

                mShelves.Add(result);
                return result;
            }
        }

        public ShelveData GetShelve(long shelveChangesetId)
        {
            lock (mLock)
            {
                ShelveData result = mShelves.Find(shelve => shelve.Info.ChangesetId == shelveChangesetId);

                if (result == null)
                    throw new InvalidOperationException(string.Format(
                        "The shelve {0} does not exist in the repository '{1}'.", shelveChangesetId, Info.Name));

                return result;
            }
        }

        public List<ShelveData> GetShelves()
        {
            lock (mLock)
            {
                return new List<ShelveData>(mShelves);
            }
        }

        public List<HistoryRevision> GetItemHistory(long itemId)
        {
            lock (mLock)
            {
                List<HistoryRevision> result = new List<HistoryRevision>();

                foreach (ChangesetInfo changeset in mChangesets)
                {
                    foreach (RevisionInfo revision in mTrees[changeset.ChangesetId].GetRevisionsByPath().Values)
                    {
                        if (revision.ItemId != itemId || revision.Changeset != changeset.ChangesetId)
                            continue;

                        HistoryRevision historyRevision = new HistoryRevision();
                        historyRevision.Id = revision.Id;
                        historyRevision.ItemId = itemId;
                        historyRevision.ChangeSet = changeset.ChangesetId;
                        historyRevision.BranchId = changeset.BranchId;
                        historyRevision.Size = revision.Size;
                        historyRevision.Type = revision.Type;
                        historyRevision.ParentRevisionId = revision.ParentId;
                        historyRevision.Hash = revision.Hash;
                        historyRevision.Owner = changeset.Owner;
                        historyRevision.Comment = changeset.Comment;
                        historyRevision.LocalTimeStamp = changeset.LocalTimeStamp;
                        historyRevision.RepId = Info.Id;
                        result.Add(historyRevision);
                    }
                }

                return result;
            }
        }

        public RevisionInfo FindRevision(long revisionId)
        {
            lock (mLock)
            {
                foreach (ChangesetTree tree in mTrees.Values)
                {
                    foreach (RevisionInfo revision in tree.GetRevisionsByPath().Values)
                    {
                        if (revision.Id == revisionId)
                            return revision;
                    }
                }

                throw new InvalidOperationException(string.Format(
                    "The revision {0} does not exist in the repository '{1}'.", revisionId, Info.Name));
            }
        }

        // The moves (same item, another path) or removals of each changeset against its parent.
        List<RepObjectInfo> GetMovesAndRemovals(bool bMoves)
        {
            List<RepObjectInfo> result = new List<RepObjectInfo>();

            foreach (ChangesetInfo changeset in mChangesets)
            {
                if (changeset.ParentId < 0)
                    continue;

                Dictionary<long, string> newPaths = new Dictionary<long, string>();
                foreach (KeyValuePair<string, RevisionInfo> item in mTrees[changeset.ChangesetId].GetRevisionsByPath())
                    newPaths[item.Value.ItemId] = item.Key;

                foreach (KeyValuePair<string, RevisionInfo> item in mTrees[changeset.ParentId].GetRevisionsByPath())
                {
                    string newPath;
                    bool bExists = newPaths.TryGetValue(item.Value.ItemId, out newPath);

                    RepObjectInfo found = null;
                    if (bMoves && bExists && newPath != item.Key)
                    {
                        MoveRealizationInfo move = new MoveRealizationInfo();
                        move.ItemId = item.Value.ItemId;
                        move.SrcCmPath = item.Key;
                        move.DstCmPath = newPath;
                        move.SrcDirRev = NewDirRevision(changeset);
                        move.DstDirRev = NewDirRevision(changeset);
                        found = move;
                    }

                    if (!bMoves && !bExists)
                    {
                        RemovedRealizationInfo removed = new RemovedRealizationInfo();
                        removed.ItemId = item.Value.ItemId;
                        removed.CmPath = item.Key;
                        removed.DirRev = NewDirRevision(changeset);
                        found = removed;
                    }

                    if (found == null)
                        continue;

                    found.Id = NextId();
                    found.Owner = changeset.Owner;
                    found.Comment = changeset.Comment;
                    found.LocalTimeStamp = changeset.LocalTimeStamp;
                    found.RepId = Info.Id;
                    result.Add(found);
                }
            }

            return result;
        }

        static RevisionInfo NewDirRevision(ChangesetInfo changeset)
        {
            RevisionInfo result = new RevisionInfo();
            result.Type = EnumRevisionType.Directory;
            result.Changeset = changeset.ChangesetId;
            result.BranchId = changeset.BranchId;
            return result;
        }

        public byte[] GetContent(long revisionId)
        {
            lock (mLock)
            {
                byte[] result;
                return mContents.TryGetValue(revisionId, out result) ? result : null;
            }
        }

        public ChildItem[] GetDirectoryChildren(long dirRevisionId)
        {
            lock (mLock)
            {
                foreach (KeyValuePair<long, ChangesetTree> changesetTree in mTrees)
                {
                    Dictionary<string, RevisionInfo> tree = changesetTree.Value.GetRevisionsByPath();

                    foreach (KeyValuePair<string, RevisionInfo> entry in tree)
                    {
                        if (entry.Value.Id != dirRevisionId)
                            continue;

                        List<ChildItem> result = new List<ChildItem>();
                        foreach (KeyValuePair<string, RevisionInfo> child in tree)
                        {
                            if (GetParentPath(child.Key) != entry.Key)
                                continue;

                            ChildItem item = new ChildItem();
                            item.Name = child.Key.Substring(child.Key.LastIndexOf('/') + 1);
                            item.FileItemId = child.Value.ItemId;
                            item.FileRevisionId = child.Value.Id;
                            item.Type = child.Value.Type;
                            item.IsDirectory = child.Value.Type == EnumRevisionType.Directory;
                            result.Add(item);
                        }
                        return result.ToArray();
                    }
                }

                return null;
            }
        }

        List<RepObjectInfo> GetRemovedItems()
        {
            List<RepObjectInfo> result = new List<RepObjectInfo>();

            foreach (ChangesetInfo changeset in mChangesets)
            {
                if (changeset.ParentId < 0)
                    continue;

                Dictionary<string, RevisionInfo> tree = mTrees[changeset.ChangesetId].GetRevisionsByPath();
                Dictionary<string, RevisionInfo> parentTree = mTrees[changeset.ParentId].GetRevisionsByPath();

                foreach (KeyValuePair<string, RevisionInfo> entry in parentTree)
                {
                    string parentPath = GetParentPath(entry.Key);

                    if (tree.ContainsKey(entry.Key) || parentPath == null || !tree.ContainsKey(parentPath))
                        continue;

                    RemovedRealizationInfo removed = new RemovedRealizationInfo();
                    removed.Id = entry.Value.Id;
                    removed.ItemId = entry.Value.ItemId;
                    removed.CmPath = entry.Key;
                    removed.DirRev = tree[parentPath];
                    removed.Owner = changeset.Owner;
                    removed.LocalTimeStamp = changeset.LocalTimeStamp;
                    removed.Comment = changeset.Comment;
                    removed.RepId = Info.Id;
                    result.Add(removed);
                }
            }

            return result;
        }

        static string GetParentPath(string path)
        {
            if (path == "/")
                return null;

            int index = path.LastIndexOf('/');
            return index == 0 ? "/" : path.Substring(0, index);
        }

        RevisionInfo NewRevision(long itemId, EnumRevisionType type, long changesetId, string owner)
        {
            RevisionInfo result = new RevisionInfo();
            result.Id = NextId();
            result.GUID = Guid.NewGuid();
            result.ItemId = itemId;
            result.Type = type;
            result.Changeset = changesetId;
            result.Owner = new SEID(owner);
            result.LocalTimeStamp = DateTime.Now;
            result.RepId = Info.Id;
            return result;
        }

        long NextId()
        {
            return ++mLastObjectId;
        }

        // Every repository starts with the same changeset (and root revision), as replication needs.
        static readonly Guid FirstChangesetGuid = new Guid("8f3c2a61-5d4e-4b7a-9c10-2e6f7a8b9c0d");
        static readonly Guid FirstRootGuid = new Guid("1b7e4d92-3a6c-4f58-8e21-9d0c5b7a6f34");

        long mLastObjectId;

        readonly List<BranchInfo> mBranches = new List<BranchInfo>();
        readonly List<ReplicationLogEntryInfo> mReplicationLogs = new List<ReplicationLogEntryInfo>();
        readonly Dictionary<long, ReplicationSourceInfo> mReplicationSources = new Dictionary<long, ReplicationSourceInfo>();
        readonly List<ChangesetInfo> mChangesets = new List<ChangesetInfo>();
        readonly List<MarkerInfo> mLabels = new List<MarkerInfo>();
        readonly Dictionary<long, ChangesetTree> mTrees = new Dictionary<long, ChangesetTree>();
        readonly Dictionary<long, List<long>> mMergeSources = new Dictionary<long, List<long>>();
        readonly Dictionary<long, byte[]> mContents = new Dictionary<long, byte[]>();
        readonly Dictionary<long, Xlink> mXlinks = new Dictionary<long, Xlink>();
        readonly List<ShelveData> mShelves = new List<ShelveData>();
        readonly HashSet<long> mHiddenBranchIds = new HashSet<long>();
        readonly List<AttributeInfo> mAttributes = new List<AttributeInfo>();
        readonly List<AttributeRealizationInfo> mAttributeRealizations = new List<AttributeRealizationInfo>();
        readonly object mLock = new object();
    }
}
