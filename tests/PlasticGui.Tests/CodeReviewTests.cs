/*
 * Checks, against a real PlasticAPI on a throwaway repository, that a review created from a
 * changeset keeps the description typed in the description panel and that its conversation shows
 * who was asked to review. The constructor points the config folder environment variable at a
 * fresh temp folder and installs a new Plastic.API before it creates the repository. Dispose
 * undoes both steps and deletes the folder, so each test starts from its own state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.CM.Common;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.CodeReview;
using PlasticGui.WorkspaceWindow.CodeReview.Conversation;
using PlasticGui.WorkspaceWindow.CodeReview.Header;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, which matters here because Plastic.API
    /// and the environment variable are shared by the whole process.
    /// </summary>
    [Collection("PlasticAPI")]
    public class CodeReviewTests : IDisposable
    {
        public CodeReviewTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "codereview-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();
            // A new GUID in the server name gives every test instance a repository of its own.
            mRepSpec = Plastic.API.CreateRepository(
                "server-" + Guid.NewGuid().ToString("N") + ":8087", "game").GetRepSpec();
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void AChangesetReviewKeepsItsDescriptionAndShowsWhoWasAskedToReview()
        {
            ChangesetInfo changeset = Plastic.API.GetChangesetInfoFromId(mRepSpec, 0);
            changeset.Owner = "alice";
            ReviewInfo review = Plastic.API.CreateReview(
                mRepSpec, BuildReviewInfo.FromChangeset(changeset, mRepSpec.Server));

            CallRecorder descriptionPanel;
            DescriptionPanelOperations description = new DescriptionPanelOperations(
                CallRecorder.Create<DescriptionPanelOperations.IDescriptionPanel>(out descriptionPanel),
                null, mRepSpec, review.Id);
            // The recorder's answer is what the panel hands back from GetDescription, so
            // UpdateDescription stores this text on the review.
            descriptionPanel.Answers["GetDescription"] = "First changeset";
            description.Initialize(null);
            description.AddDescription();
            description.UpdateDescription();

            Plastic.API.AddReviewer(mRepSpec, review.Id, new SEID("bob"));

            List<ConversationComment> conversation = BuildConversationComments.FromList(
                mRepSpec, changeset, Plastic.API.GetReviewComments(mRepSpec, review.Id),
                CallRecorder.Create<IGetDifferences>(out _));

            // The assignee is the current OS user even though Owner was set to another name above,
            // so it does not come from the changeset's owner.
            Assert.Equal(Environment.UserName, Plastic.API.GetReview(mRepSpec, review.Id).Assignee.Data);
            Assert.Equal("First changeset", conversation.Single(
                comment => comment.CommentType == ConversationComment.Type.Description).GetText());
            Assert.Equal("bob", conversation.Single(
                comment => comment.CommentType == ConversationComment.Type.StatusRequestedReviewFrom)
                .RequestedReviewFrom.Name);
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
    }
}
