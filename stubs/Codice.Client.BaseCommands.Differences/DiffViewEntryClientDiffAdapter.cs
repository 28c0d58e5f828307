// Stand-in for DiffViewEntryClientDiffAdapter of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewEntryClientDiffAdapter
    {
        public DiffViewEntry Adapt(MountPoint mount, Difference diff)
        {
            DiffViewEntry result = diff is DiffMoved ?
                new MovedCodeReviewEntry { MovedFromPath = ((DiffMoved)diff).SrcPath } : new DiffViewEntry();
            result.Path = diff.Path;
            result.Mount = mount;
            result.RepSpec = mount == null ? null : mount.RepSpec;
            result.Type = GetType(diff.Status);
            result.Left = NewData(diff.Status == Difference.DiffNodeStatus.Added ? null : diff.Base, result.RepSpec);
            result.Right = NewData(diff.Status == Difference.DiffNodeStatus.Removed ? null : diff.RevInfo, result.RepSpec);
            if (diff is DiffXlinkChanged && diff.Status == Difference.DiffNodeStatus.Changed)
            {
                result.Left = NewXlinkData(Codice.CM.Server.RepositoryServer.Get().GetRepository(
                    result.RepSpec.Server, result.RepSpec.Name).GetXlink(diff.Base.Id), diff.Base, result.RepSpec);
                result.Right = NewXlinkData(((DiffXlinkChanged)diff).Xlink, diff.RevInfo, result.RepSpec);
            }
            if (result.Type == EnumCodeReviewEntryType.Changed && diff.RevInfo != null)
                mChanged[diff.RevInfo.Id] = result;
            return result;
        }

        static EnumCodeReviewEntryType GetType(Difference.DiffNodeStatus status)
        {
            switch (status)
            {
                case Difference.DiffNodeStatus.Added:
                    return EnumCodeReviewEntryType.Added;
                case Difference.DiffNodeStatus.Removed:
                    return EnumCodeReviewEntryType.Deleted;
                case Difference.DiffNodeStatus.RelocatedFrom:
                    return EnumCodeReviewEntryType.Moved;
            }
            return EnumCodeReviewEntryType.Changed;
        }

        internal static CodeReviewData NewData(RevisionInfo revision, RepositorySpec repSpec)
        {
            CodeReviewData result = new CodeReviewData();
            result.RepositorySpec = repSpec;
            if (revision == null)
                return result;

            result.Revision = revision;
            result.RevSpec = string.Format("revid:{0}@{1}", revision.Id, repSpec);
            result.DataType = revision.Type;
            return result;
        }

        // A side of a changed xlink: its directory revision and the text of its target (no revision data to fetch).
        static CodeReviewData NewXlinkData(
            Codice.CM.Common.Tree.Xlink xlink, RevisionInfo revision, RepositorySpec repSpec)
        {
            CodeReviewXlinkData result = new CodeReviewXlinkData();
            result.RepositorySpec = repSpec;
            result.Revision = revision;
            result.DataType = revision.Type;
            result.XlinkGUID = xlink.GUID;
            result.XlinkData = string.Format("Repository: {0}\nChangeset: {1}\n",
                Codice.Client.Common.Xlinks.XlinkResolver.Get().GetValidRepositorySpec(xlink, repSpec),
                Codice.Client.Common.Xlinks.XlinkResolver.Get().GetChangesetId(xlink, repSpec));
            return result;
        }

        public DiffViewEntryClientDiffAdapter(BranchResolver branchResolver, FileTypeChecker fileTypeChecker, string wkPath)
        {
        }

        public void Clear()
        {
            mChanged.Clear();
        }

        public void SetFileTypeChecker(FileTypeChecker fileTypeChecker)
        {
            mFileTypeChecker = fileTypeChecker;
        }

        public DiffViewEntry GetChanged(MountPoint mount, RevisionInfo revInfo)
        {
            DiffViewEntry result;
            return revInfo != null && mChanged.TryGetValue(revInfo.Id, out result) ? result : null;
        }

        readonly System.Collections.Generic.Dictionary<long, DiffViewEntry> mChanged =
            new System.Collections.Generic.Dictionary<long, DiffViewEntry>();
        FileTypeChecker mFileTypeChecker;
    }
}
