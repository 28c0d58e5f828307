/*
 * Runs branch and label name validations against a fake dialog that records calls. Each check
 * returns null when the dialog was closed, meaning the name was accepted, and otherwise the last
 * error shown. The tests expect a free name to be accepted and an empty name to be refused.
 * Keeping the current name gives a fixed "provide a different name" message, and a taken name
 * gives an error that mentions the name in use. The labels and branches are created first with
 * Plastic.API on the test repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.Labels;
using Xunit;

namespace PlasticGui.Tests
{
    public class NameValidationTests : RepositoryTest
    {
        [Fact]
        public void NewLabelNameClosesTheDialogAndAnEmptyOrTakenOneIsRefused()
        {
            long head = Plastic.API.GetMainBranch(mRepSpec).Changeset;
            // BL001 already exists on the head changeset, so creating it again must fail.
            Plastic.API.MkLabel(mRepSpec, "BL001", head, string.Empty);

            Assert.Null(CreateLabel("BL002", head));
            Assert.NotNull(CreateLabel(string.Empty, head));
            // The refusal text names the label that already exists.
            Assert.Contains("BL001", CreateLabel("BL001", head));
        }

        [Fact]
        public void RenamedLabelNeedsANewFreeName()
        {
            long head = Plastic.API.GetMainBranch(mRepSpec).Changeset;
            MarkerInfo first = Plastic.API.MkLabel(mRepSpec, "BL001", head, string.Empty);
            Plastic.API.MkLabel(mRepSpec, "BL002", head, string.Empty);

            Assert.Null(Validate(dialog => LabelRenameValidation.AsyncValidation(
                new LabelRenameData(mRepSpec, first, "BL003"), dialog.Closer, dialog.Progress)));
            // Renaming a label to its own name gives this specific message rather than a
            // name-taken error.
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.ProvideDifferentLabelName),
                Validate(dialog => LabelRenameValidation.AsyncValidation(
                    new LabelRenameData(mRepSpec, first, "BL001"), dialog.Closer, dialog.Progress)));
            // BL002 belongs to another label, so the error mentions it.
            Assert.Contains("BL002", Validate(dialog => LabelRenameValidation.AsyncValidation(
                new LabelRenameData(mRepSpec, first, "BL002"), dialog.Closer, dialog.Progress)));
        }

        [Fact]
        public void RenamedBranchNeedsANewNameFreeAmongItsSiblings()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", string.Empty);
            // task002 is a sibling under main, so task001 cannot be renamed to it.
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", string.Empty);

            Assert.Null(RenameBranch(task, "task003"));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.ProvideDifferentBranchName),
                RenameBranch(task, "task001"));
            Assert.NotNull(RenameBranch(task, string.Empty));
            Assert.Contains("task002", RenameBranch(task, "task002"));
        }

        string CreateLabel(string name, long changeset)
        {
            return Validate(dialog => LabelCreationValidation.AsyncValidation(
                new LabelCreationData(mRepSpec, changeset, name, string.Empty, false, false, null),
                dialog.Closer, dialog.Progress));
        }

        string RenameBranch(BranchInfo branch, string newName)
        {
            return Validate(dialog => BranchRenameValidation.AsyncValidation(
                new BranchRenameData(mRepSpec, branch, newName), dialog.Closer, dialog.Progress));
        }

        // Runs a dialog's validation: null when the dialog was closed, else the error it showed.
        static string Validate(Action<Dialog> validation)
        {
            Dialog dialog = new Dialog();
            // Recorded calls are read as soon as the delegate returns, so these checks are only
            // meaningful if validation has made its CloseDialog or ShowError call by then.
            validation(dialog);

            if (dialog.CloserCalls.CallsTo("CloseDialog").Count > 0)
                return null;

            // Last throws if ShowError was never called. Argument 0 of the latest call is the
            // message returned.
            return (string)dialog.ProgressCalls.CallsTo("ShowError").Last()[0];
        }

        /// <summary>
        /// Holds a closer and progress controls built by CallRecorder.Create, together with the
        /// recorders, returned through out parameters, that Validate inspects.
        /// </summary>
        class Dialog
        {
            internal readonly IPlasticDialogCloser Closer;
            internal readonly IProgressControls Progress;
            internal readonly CallRecorder CloserCalls;
            internal readonly CallRecorder ProgressCalls;

            internal Dialog()
            {
                Closer = CallRecorder.Create<IPlasticDialogCloser>(out CloserCalls);
                Progress = CallRecorder.Create<IProgressControls>(out ProgressCalls);
            }
        }
    }
}
