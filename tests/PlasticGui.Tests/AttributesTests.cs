/*
 * Tests attribute types and attribute values through the GUI operation classes. They run against
 * the API in Plastic.API, using the repository spec and the message stub that RepositoryTest
 * supplies. The first test creates, edits and deletes a type with AttributeOperations, then
 * answers No to the message stub and checks that a delete is declined. The second test reads a
 * type's allowed values into a dialog recorder, applies one to the main branch, then changes and
 * deletes it. Confirmed marks dialog data as accepted, so each operation runs as if its dialog had
 * been confirmed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Attributes;
using PlasticGui.WorkspaceWindow.QueryViews.Attributes;
using Xunit;

namespace PlasticGui.Tests
{
    public class AttributesTests : RepositoryTest
    {
        [Fact]
        public void AttributeTypesAreCreatedEditedAndDeleted()
        {
            CallRecorder window;
            AttributeOperations operations = new AttributeOperations(
                CallRecorder.Create<IWorkspaceWindow>(out window),
                CallRecorder.Create<IProgressControls>(out _));

            // The padded name " status " is read back as "status" below, so the stored name is
            // trimmed.
            operations.CreateAttribute(Confirmed(new AttributeData(mRepSpec, null, " status ", "default: open, done")));
            AttributeInfo status = (AttributeInfo)Assert.Single(Plastic.API.FindAttributeTypes(mRepSpec));
            Assert.Equal("status", status.Name);

            // Editing renames "status" to "state" and replaces its comment, so the lookup below
            // uses the new name under the same repository id.
            operations.EditAttribute(Confirmed(new AttributeData(mRepSpec, status, "state", "default: open, closed")));
            AttributeInfo state = Plastic.API.GetAttribute(mRepSpec.Server, status.RepId, "state");
            Assert.Equal("default: open, closed", state.Comment);

            operations.DeleteAttribute(new List<RepositorySpec> { mRepSpec }, new List<AttributeInfo> { state });
            Assert.Empty(Plastic.API.FindAttributeTypes(mRepSpec));
            // Three refreshes, one each for the create, the edit and the delete above.
            Assert.Equal(3, window.CallsTo("RefreshView").Count);

            // From here the message stub answers No. The delete below is declined, so the
            // "priority" type just created is still the single type left.
            mGuiMessage.Answer = Codice.Client.Common.GuiMessage.GuiMessageResponseButton.Negative;
            operations.CreateAttribute(Confirmed(new AttributeData(mRepSpec, null, "priority", string.Empty)));
            operations.DeleteAttribute(
                new List<RepositorySpec> { mRepSpec },
                new List<AttributeInfo> { (AttributeInfo)Plastic.API.FindAttributeTypes(mRepSpec)[0] });
            Assert.Single(Plastic.API.FindAttributeTypes(mRepSpec));
        }

        [Fact]
        public void AttributeValuesAreAppliedChangedAndDeletedOnABranch()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            Plastic.API.CreateAttribute(mRepSpec, "status", "default: open, \"in review\"");

            CallRecorder dialog;
            ApplyAttributeDialogOperations.GetValuesForAttribute(
                mRepSpec, "status", CallRecorder.Create<IProgressControls>(out _),
                CallRecorder.Create<ApplyAttributeDialogOperations.IApplyAttributeDialog>(out dialog));
            // Last() takes the latest FillValues call, and [0] is its first argument, the list of
            // values offered.
            Assert.Equal(new[] { "open", "in review" }, (IList)dialog.CallsTo("FillValues").Last()[0]);

            CallRecorder panel;
            AttributesPanelOperations.IAttributesPanel attributesPanel =
                CallRecorder.Create<AttributesPanelOperations.IAttributesPanel>(out panel);
            ApplyAttributeData apply = new ApplyAttributeData("status", "open");
            // Result set to true stands for the user accepting the apply dialog.
            apply.Result = true;
            AttributesPanelOperations.ApplyAttribute(
                mRepSpec, main.Id, apply, CallRecorder.Create<IProgressControls>(out _), attributesPanel);

            // The panel's latest Fill call carries the branch's attribute values as its first
            // argument; exactly one is expected here.
            AttributeRealizationInfo value = Assert.Single(
                (AttributeRealizationInfo[])panel.CallsTo("Fill").Last()[0]);
            Assert.Equal("open", value.Value);

            // Changes the value from "open" to "done"; the assertion reads it back from the API
            // rather than from the panel recorder.
            AttributePanelOperations.ChangeAttributeValue(
                mRepSpec, value, "done", CallRecorder.Create<IProgressControls>(out _),
                CallRecorder.Create<AttributePanelOperations.IAttributePanel>(out _));
            Assert.Equal("done", Assert.Single(Plastic.API.GetAttributeRealizations(mRepSpec, main.Id)).Value);

            AttributePanelOperations.DeleteAttribute(
                mRepSpec, value, CallRecorder.Create<IProgressControls>(out _),
                CallRecorder.Create<AttributePanelOperations.IAttributePanel>(out _));
            Assert.Empty(Plastic.API.GetAttributeRealizations(mRepSpec, main.Id));
        }

        /// <summary>
        /// Sets Result to true and returns the same instance, so the data can be built and
        /// confirmed inline in one call.
        /// </summary>
        static AttributeData Confirmed(AttributeData data)
        {
            data.Result = true;
            return data;
        }
    }
}
