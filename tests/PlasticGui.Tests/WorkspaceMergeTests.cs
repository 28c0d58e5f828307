/*
 * Checks that the semantic multi-file merge links a method moved to another file on one branch
 * with an edit of that same method on the other branch. A base changeset has Count inside Cart.cs.
 * The task branch moves Count into Store.cs, while the workspace branch changes its body in place.
 * After merging task into the workspace, the test expects one file conflict on Cart.cs. It also
 * expects a single refactor group of two items that holds that conflict, with Store.cs as the only
 * source-side difference item.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.Merge.MultiFile;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class WorkspaceMergeTests
    {
        /// <summary>
        /// Templates where "{0}" marks where the Count method text is inserted, or is replaced with
        /// nothing to leave the class without it.
        /// </summary>
        const string Cart = "namespace Shop\n{\n    class Cart\n    {\n{0}        void Add(int item) { }\n    }\n}\n";
        const string Store = "namespace Shop\n{\n    class Store\n    {\n        void Open() { }\n{0}    }\n}\n";
        const string Count = "        int Count(int first, int second)\n        {\n            return first + second;\n        }\n";

        [Fact]
        public void MethodMovedToAnotherFileAndEditedOnTheOtherBranchIsFound()
        {
            using (TestWorkspace wk = new TestWorkspace())
            {
                RepositoryData repository = WorkspaceContent.GetRepository(wk.Info);
                // Base changeset: Count lives in Cart.cs and Store.cs holds only Open.
                long baseCset = wk.CheckinFiles("Cart.cs=" + Cart.Replace("{0}", Count), "Store.cs=" + Store.Replace("{0}", ""));
                BranchInfo task = repository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
                // Builds the task changeset from the base tree's revisions, replacing both files
                // so Count leaves Cart.cs and appears at the end of Store.cs.
                repository.Checkin(task, "move", Environment.UserName, repository.GetTree(baseCset).GetRevisionsByPath(),
                    new Dictionary<string, byte[]> {
                        { "/Cart.cs", Encoding.UTF8.GetBytes(Cart.Replace("{0}", "")) },
                        { "/Store.cs", Encoding.UTF8.GetBytes(Store.Replace("{0}", Count)) } });
                // Edits Count where it still sits in Cart.cs, turning the sum into a product, so
                // both branches touch the same method.
                wk.CheckinFiles("Cart.cs=" + Cart.Replace("{0}", Count.Replace("first + second", "first * second")));
                MergeController controller = new MergeController(wk.Info, wk.RepSpec,
                    repository.GetBranch("/main/task"), null, EnumMergeType.ChangesetMerge, false, new PlasticNotifier());
                controller.CalculateMerge(true, false, null, null, null);

                SemanticMergeMultifileCalculator calculator = new SemanticMergeMultifileCalculator();
                // Reads MergeSource and MergeResult, so it must run after CalculateMerge has
                // filled them.
                calculator.CalculateRefactorGroups(controller.MergeSource, controller.MergeResult);

                MergeConflict cartConflict = Assert.Single(controller.MergeResult.ResultConflicts.FileConflicts);
                RefactorGroup group = Assert.Single(calculator.RefactorGroups);
                // The two items are the Cart.cs conflict and the Store.cs difference that received
                // the moved method.
                Assert.Equal(2, group.ItemIds.Count);
                long cartItemId;
                Assert.True(calculator.Items.TryGetConflictItemId(cartConflict, out cartItemId));
                Assert.Contains(cartItemId, group.ItemIds);
                Assert.Equal("/Store.cs", Assert.Single(calculator.Items.GetSrcDifferenceItems()).Value.Path);
                Assert.NotNull(calculator.GetRefactorGroupMultiFileDiffs(cartConflict));
            }
        }
    }
}
