/*
 * Follows one merge request through the operations of the merge request list: it is created with
 * CreateMergeRequest.Run, then opened, switched to, read back and deleted. Recorders take the
 * place of the review window launcher and of the workspace window, so the test can read what was
 * shown and refreshed.
 */
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.MergeRequest;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.MergeRequests;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;

namespace PlasticGui.Tests
{
    public class CodeReviewsOperationsTests : RepositoryTest
    {
        [Fact]
        public void MergeRequestOfTheListIsOpenedSwitchedToDescribedAndDeleted()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task", string.Empty);
            MergeRequestCreationData data = new MergeRequestCreationData();
            data.SourceBranch = task;
            data.DestinationBranch = main;
            data.Title = "Task";
            data.Description = "Adds the task";
            CallRecorder window;
            ILaunchCodeReviewWindow launcher = CallRecorder.Create<ILaunchCodeReviewWindow>(out window);
            // Run ends by calling the launcher's Show, and the new review is taken from that
            // call's third argument rather than from the repository.
            CreateMergeRequest.Run(mWkInfo, mRepSpec, data, Fake<IWorkspaceWindow>.Create(),
                Fake<IProgressControls>.Create(), launcher);
            ReviewInfo review = (ReviewInfo)window.CallsTo("Show")[0][2];
            CallRecorder workspaceWindow;
            CodeReviewsOperations operations = new CodeReviewsOperations(
                mWkInfo, CallRecorder.Create<IWorkspaceWindow>(out workspaceWindow),
                Fake<IMergeViewLauncher>.Create(), Fake<IProgressControls>.Create(),
                Fake<IUpdateReport>.Create(), Fake<IApplyShelveReport>.Create(),
                Fake<SwitchController.IContinueWithPendingChangesQuestionerBuilder>.Create(),
                null, null, null, null, null, null);

            operations.Open(mRepSpec, review, launcher);
            operations.SwitchToBranch(mRepSpec, review);

            // Open causes a second Show, whose fourth argument is the source branch of the merge
            // request.
            Assert.Equal(task.Id, ((BranchInfo)window.CallsTo("Show")[1][3]).Id);
            // SwitchToBranch moves the workspace onto the source branch, /main/task.
            Assert.Equal("/main/task", Plastic.API.GetWorkingBranch(mWkInfo).Name);
            Assert.Equal("Adds the task", CodeReviewsOperations.GetDescription(mRepSpec, review.Id).GetText());
            Assert.Equal("/main", CodeReviewsOperations.GetDestinationBranchName(mRepSpec, review));

            operations.Delete(mRepSpec, review);

            // Result[0] holds the rows of the query; an empty list means the review is gone.
            Assert.Empty(Plastic.API.FindQuery(mRepSpec, "find review").Result[0]);
            // Delete must ask the workspace window to refresh the branches view among any other
            // views.
            Assert.Contains(ViewType.BranchesView,
                workspaceWindow.CallsTo("RefreshView").ConvertAll(arguments => (ViewType)arguments[0]));
        }
    }
}
