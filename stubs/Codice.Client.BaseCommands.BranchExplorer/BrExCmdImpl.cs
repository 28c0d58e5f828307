// Stand-in for BrExCmdImpl of the client core (Codice.Client.BaseCommands.BranchExplorer): the branch explorer tree of a
// repository of the in-process server and its layout (a row per branch, a column per changeset in date order).
using System;
using System.Collections.Generic;
using System.Drawing;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExCmdImpl
    {
        public const int COLUMN_WIDTH = 60;
        public const int ROW_HEIGHT = 50;
        public const int SHAPE_SIZE = 30;

        public BrExTree GetExplorerTree(WorkspaceInfo wkInfo, RepositoryInfo repInfo, FilterCollection filters, DisplayOptions options, bool bIncludeHidden)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id);
            DateFilter dateFilter = options == null ? null : options.DateFilter;

            SortedList<Guid, BrExBranch> branches = new SortedList<Guid, BrExBranch>();
            Dictionary<long, BrExBranch> branchesById = new Dictionary<long, BrExBranch>();
            foreach (BranchInfo branchInfo in repository.GetObjects("branch"))
            {
                if (!IsInFilters(branchInfo.GUID, filters))
                    continue;

                BrExBranch branch = new BrExBranch();
                branch.Guid = branchInfo.GUID;
                branch.Id = branchInfo.Id;
                branch.Name = branchInfo.Name;
                branch.Owner = branchInfo.Owner;
                branch.BaseChangeset = branchInfo.Changeset;
                branch.Changesets = new List<BrExChangeset>();
                branches.Add(branch.Guid, branch);
                branchesById.Add(branch.Id, branch);
            }

            Dictionary<Guid, BrExChangeset> indexedChangesets = new Dictionary<Guid, BrExChangeset>();
            Dictionary<long, BrExChangeset> changesetsById = new Dictionary<long, BrExChangeset>();
            List<BrExChangeset> changesets = new List<BrExChangeset>();
            foreach (ChangesetInfo changesetInfo in repository.GetObjects("changeset"))
            {
                BrExBranch branch;
                if (!branchesById.TryGetValue(changesetInfo.BranchId, out branch))
                    continue;

                if (branch.Changesets.Count == 0)
                    branch.BaseChangeset = changesetInfo.ParentId;

                if (!IsInDateFilter(changesetInfo.LocalTimeStamp, dateFilter))
                    continue;

                BrExChangeset changeset = new BrExChangeset();
                changeset.Guid = changesetInfo.GUID;
                changeset.Id = changesetInfo.ChangesetId;
                changeset.ObjectId = changesetInfo.Id;
                changeset.ParentId = changesetInfo.ParentId;
                changeset.BranchId = branch.Guid;
                changeset.Owner = changesetInfo.Owner;
                changeset.Date = changesetInfo.LocalTimeStamp;

                branch.Changesets.Add(changeset);
                indexedChangesets.Add(changeset.Guid, changeset);
                changesetsById.Add(changeset.Id, changeset);
                changesets.Add(changeset);
            }

            List<BrExLabel> labels = new List<BrExLabel>();
            foreach (MarkerInfo labelInfo in repository.GetObjects("label"))
            {
                BrExChangeset changeset;
                if (!changesetsById.TryGetValue(labelInfo.Changeset, out changeset))
                    continue;

                BrExLabel label = new BrExLabel();
                label.Guid = labelInfo.GUID;
                label.Id = labelInfo.Id;
                label.Name = labelInfo.Name;
                label.Owner = labelInfo.Owner;
                label.Changeset = changeset;
                labels.Add(label);
            }

            return new BrExTree(repInfo, branches, indexedChangesets, changesets, labels, new List<BrExLink>());
        }

        public BrExTree GetExplorerTree(WorkspaceInfo wkInfo, RepositoryInfo repInfo, FilterCollection filters, DisplayOptions options, long dstCset, string branchName, BrExWorkspaceCheckoutInfo workingObjectInfo)
        {
            BrExTree result = GetExplorerTree(wkInfo, repInfo, filters, options, false);

            Guid remoteCurrentBranch;
            result.SetCurrentBranchAndChangeset(dstCset, branchName, out remoteCurrentBranch);
            return result;
        }

        public BrExLayout GetLayoutFromExplorerTree(RepositoryInfo repInfo, BrExTree explorerTree, DisplayOptions options, bool bIncludeHidden)
        {
            BrExLayout result = new BrExLayout();

            List<BrExBranch> branches = new List<BrExBranch>(explorerTree.GetBranches());
            branches.Sort((x, y) => x.Id.CompareTo(y.Id));

            Dictionary<Guid, BranchDrawInfo> branchDraws = new Dictionary<Guid, BranchDrawInfo>();
            foreach (BrExBranch branch in branches)
            {
                BranchDrawInfo branchDraw = new BranchDrawInfo();
                branchDraw.Guid = branch.Guid;
                branchDraw.BranchId = branch.Guid;
                branchDraw.Id = branch.Id;
                branchDraw.Tag = branch;
                branchDraw.Caption = branch.Name;
                branchDraw.Row = result.BranchDraws.Count;
                branchDraw.IsWorkspaceBranch = branch.Name == explorerTree.CurrentBranchName;

                branchDraws.Add(branch.Guid, branchDraw);
                result.BranchDraws.Add(branchDraw);
            }

            Dictionary<long, ChangesetDrawInfo> changesetDraws = new Dictionary<long, ChangesetDrawInfo>();
            foreach (BrExChangeset changeset in explorerTree.GetChangesetsSortedByDate())
            {
                BranchDrawInfo branchDraw = branchDraws[changeset.BranchId];

                ChangesetDrawInfo changesetDraw = new ChangesetDrawInfo();
                changesetDraw.Guid = changeset.Guid;
                changesetDraw.Tag = changeset;
                changesetDraw.Caption = changeset.Id.ToString();
                changesetDraw.Column = result.ChangesetDraws.Count;
                changesetDraw.Branch = branchDraw;
                changesetDraw.IsWorkspaceChangeset = changeset.Id == explorerTree.CurrentChangesetId;
                changesetDraw.Bounds = new Rectangle(
                    changesetDraw.Column * COLUMN_WIDTH, branchDraw.Row * ROW_HEIGHT, SHAPE_SIZE, SHAPE_SIZE);

                changesetDraw.Parent = FindDraw(changesetDraws, changeset.ParentId);
                changesetDraw.RelevantParent = changesetDraw.Parent;

                if (branchDraw.InitChangeset == null)
                    branchDraw.InitChangeset = changesetDraw;
                branchDraw.EndChangeset = changesetDraw;

                changesetDraws.Add(changeset.Id, changesetDraw);
                result.ChangesetDraws.Add(changesetDraw);
            }

            foreach (BranchDrawInfo branchDraw in result.BranchDraws)
                branchDraw.Bounds = GetBranchBounds(branchDraw, changesetDraws);

            Dictionary<Guid, LabelDrawInfo> labelDraws = new Dictionary<Guid, LabelDrawInfo>();
            foreach (BrExLabel label in explorerTree.GetLabels())
            {
                LabelDrawInfo labelDraw;
                if (labelDraws.TryGetValue(label.Changeset.Guid, out labelDraw))
                {
                    List<BrExLabel> labels = new List<BrExLabel>(labelDraw.Labels);
                    labels.Add(label);
                    labelDraw.Labels = labels.ToArray();
                    labelDraw.Caption += ", " + label.Name;
                    continue;
                }

                ChangesetDrawInfo changesetDraw = changesetDraws[label.Changeset.Id];

                labelDraw = new LabelDrawInfo();
                labelDraw.Guid = label.Guid;
                labelDraw.Tag = label;
                labelDraw.Caption = label.Name;
                labelDraw.Labels = new BrExLabel[] { label };
                labelDraw.Changeset = changesetDraw;
                labelDraw.Bounds = new Rectangle(
                    changesetDraw.Bounds.X + SHAPE_SIZE / 2, changesetDraw.Bounds.Y, SHAPE_SIZE, SHAPE_SIZE / 2);

                labelDraws.Add(label.Changeset.Guid, labelDraw);
                result.LabelDraws.Add(labelDraw);
            }

            return result;
        }

        public BrExCmdImpl(ICmdNotifier notifier)
        {
        }

        static Rectangle GetBranchBounds(BranchDrawInfo branchDraw, Dictionary<long, ChangesetDrawInfo> changesetDraws)
        {
            int y = branchDraw.Row * ROW_HEIGHT;

            if (branchDraw.IsEmpty())
            {
                ChangesetDrawInfo baseDraw = FindDraw(
                    changesetDraws, ((BrExBranch)branchDraw.Tag).BaseChangeset);
                int x = baseDraw == null ? 0 : baseDraw.Bounds.Right;
                return new Rectangle(x, y, SHAPE_SIZE, SHAPE_SIZE);
            }

            return new Rectangle(
                branchDraw.InitChangeset.Bounds.X, y,
                branchDraw.EndChangeset.Bounds.Right - branchDraw.InitChangeset.Bounds.X, SHAPE_SIZE);
        }

        static ChangesetDrawInfo FindDraw(Dictionary<long, ChangesetDrawInfo> changesetDraws, long changesetId)
        {
            ChangesetDrawInfo result;
            changesetDraws.TryGetValue(changesetId, out result);
            return result;
        }

        static bool IsInFilters(Guid branchGuid, FilterCollection filters)
        {
            if (filters == null)
                return true;

            if (filters.ExcludedFilters.Exists(filter => filter.BranchGuids.Contains(branchGuid)))
                return false;

            return filters.IncludedFilters.Count == 0 ||
                filters.IncludedFilters.Exists(filter => filter.BranchGuids.Contains(branchGuid));
        }

        static bool IsInDateFilter(DateTime date, DateFilter dateFilter)
        {
            if (dateFilter == null)
                return true;

            if (date < dateFilter.StartDate)
                return false;

            return !dateFilter.EndDateEnabled ||
                date <= CalculateSinceTime.AdjustToEndDate(dateFilter.EndDate);
        }
    }
}
