/*
 * Reproduces a pending merge in a workspace and checks that the pending-changes help button then
 * offers the merge help entry. A base changeset is checked in, a /main/task branch is created from
 * it directly in the repository with new content for /a.txt, and MergeController merges that
 * branch into the workspace. The pending merge links the merge leaves behind are the input that
 * turns the help conditions toward merge help.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.Help;
using PlasticGui.Help.Conditions;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class PendingChangesHelpTests
    {
        [Fact]
        public void MergedChangesInTheWorkspaceGetTheMergeHelp()
        {
            using (TestWorkspace wk = new TestWorkspace())
            {
                long baseCset = wk.CheckinFiles("a.txt=one");
                RepositoryData repository = WorkspaceContent.GetRepository(wk.Info);
                BranchInfo task = repository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
                // Reuses every revision of the base tree and replaces only /a.txt, so the task
                // branch differs from its base in that one file.
                repository.Checkin(task, "task", Environment.UserName, repository.GetTree(baseCset).GetRevisionsByPath(),
                    new Dictionary<string, byte[]> { { "/a.txt", Encoding.UTF8.GetBytes("two") } });

                MergeController controller = new MergeController(wk.Info, wk.RepSpec,
                    repository.GetBranch("/main/task"), null, EnumMergeType.ChangesetMerge, false, new PlasticNotifier());
                // The merge has to be calculated before ProcessMerges can apply it to the
                // workspace.
                controller.CalculateMerge(true, false, null, null, null);
                controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

                // The pending merge links come from the workspace after the merge, so this
                // condition set reflects the merge just done.
                List<Condition> conditions = PendingChangesConditions.Get(GuiHelpEvents.BuildEmpty(), wk.Info, null,
                    wk.Api.GetPendingMergeLinks(wk.Info), null, false, WorkspaceStatusOptions.FindChanged,
                    string.Empty, 0, wk.Api);

                // The current UTC time is passed as the moment the help button is pressed.
                Assert.Equal(HelpEntry.PlasticPendingChangesMerge, GuiHelp.ForPlastic().GetEntryFromHelpButton(
                    ViewType.PendingChangesView, conditions, DateTime.UtcNow));
            }
        }
    }
}
