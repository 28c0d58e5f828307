using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow.Merge.MultiFile;
using Xunit;

namespace PlasticGui.Tests
{
    public class WorkspaceMergeTests : RepositoryTest
    {
        const string Cart = "namespace Shop\n{\n    class Cart\n    {\n{0}        void Add(int item) { }\n    }\n}\n";
        const string Store = "namespace Shop\n{\n    class Store\n    {\n        void Open() { }\n{0}    }\n}\n";
        const string Count = "        int Count(int first, int second)\n        {\n            return first + second;\n        }\n";

        [Fact]
        public void MethodMovedToAnotherFileAndEditedOnTheOtherBranchIsFound()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            BranchInfo main = repository.GetBranch("/main");
            long baseCset = Checkin(repository, main, new Dictionary<string, string> {
                { "/", null }, { "/Cart.cs", Cart.Replace("{0}", Count) }, { "/Store.cs", Store.Replace("{0}", "") } });
            BranchInfo task = repository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
            long srcCset = Checkin(repository, task, new Dictionary<string, string> {
                { "/Cart.cs", Cart.Replace("{0}", "") }, { "/Store.cs", Store.Replace("{0}", Count) } });
            long dstCset = Checkin(repository, main, new Dictionary<string, string> {
                { "/Cart.cs", Cart.Replace("{0}", Count.Replace("first + second", "first * second")) } });

            MergeSource source = new MergeSource();
            source.repInfo = Plastic.API.GetRepositoryInfo(mRepSpec);
            source.srcCsetId = srcCset;
            source.dstCsetId = dstCset;
            source.ancestorCsetId = baseCset;
            MergeResult merge = BuildMergeResult(source);

            SemanticMergeMultifileCalculator calculator = new SemanticMergeMultifileCalculator();
            calculator.CalculateRefactorGroups(source, merge);

            RefactorGroupAssert(calculator, merge.ResultConflicts.FileConflicts[0]);
        }

        static void RefactorGroupAssert(SemanticMergeMultifileCalculator calculator, MergeConflict cartConflict)
        {
            RefactorGroup group = Assert.Single(calculator.RefactorGroups);
            Assert.Equal(2, group.ItemIds.Count);
            long cartItemId;
            Assert.True(calculator.Items.TryGetConflictItemId(cartConflict, out cartItemId));
            Assert.Contains(cartItemId, group.ItemIds);
            Assert.Equal("/Store.cs", Assert.Single(calculator.Items.GetSrcDifferenceItems()).Value.Path);
            Assert.NotNull(calculator.GetRefactorGroupMultiFileDiffs(cartConflict));
        }

        static MergeResult BuildMergeResult(MergeSource source)
        {
            Dictionary<string, Difference> dstChanges = new Dictionary<string, Difference>();
            foreach (ClientDiff diff in Plastic.API.GetChangesetsDifferences(
                source.repInfo, source.ancestorCsetId, source.dstCsetId))
                dstChanges[diff.Diff.Path] = diff.Diff;

            MergeResult result = new MergeResult();
            result.AncestorCsetIds = new long[] { source.ancestorCsetId };
            result.ResultConflicts = new MergeTreeResult();
            foreach (ClientDiff diff in Plastic.API.GetChangesetsDifferences(
                source.repInfo, source.ancestorCsetId, source.srcCsetId))
            {
                DiffChanged src = (DiffChanged)diff.Diff;
                Difference dst;
                if (dstChanges.TryGetValue(src.Path, out dst))
                    result.ResultConflicts.FileConflicts.Add(new FileConflict(src, (DiffChanged)dst, src.Base));
                else
                    result.ResultConflicts.FilesModifiedOnSource.Add(new FileConflict(src, null, src.Base));
            }
            return result;
        }

        static long Checkin(RepositoryData repository, BranchInfo branch, Dictionary<string, string> contents)
        {
            Dictionary<string, byte[]> newContents = new Dictionary<string, byte[]>();
            foreach (KeyValuePair<string, string> content in contents)
                newContents[content.Key] = content.Value == null ? null : Encoding.UTF8.GetBytes(content.Value);

            Dictionary<string, RevisionInfo> tree = repository.GetTree(branch.Changeset).GetRevisionsByPath();
            return repository.Checkin(branch, "test data", Environment.UserName, tree, newContents).ChangesetId;
        }
    }
}
