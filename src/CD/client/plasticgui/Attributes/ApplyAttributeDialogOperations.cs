/*
 * Backs the dialog that picks an attribute and value to apply. ApplyAttributeData carries the
 * chosen name and value and a Result flag that callers check before acting.
 * ApplyAttributeValidation closes the dialog only once both fields are non-empty.
 * ApplyAttributeDialogOperations fills the dialog's attribute and value lists and creates new
 * attribute types. Each of its operations shows progress, runs the server call through a modal
 * waiter, hides progress in the completion callback, and then either displays the exception or
 * passes the result to the dialog.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui.WorkspaceWindow.QueryViews.Attributes;

namespace PlasticGui.WorkspaceWindow.Attributes
{
    public struct ApplyAttributeData
    {
        /// <summary>
        /// Checked by AttributesPanelOperations.ApplyAttribute, which returns without any work
        /// while this is false.
        /// </summary>
        public bool Result;
        public string AttributeName;
        public string AttributeValue;

        public ApplyAttributeData(
            string attributeName,
            string attributeValue)
        {
            // New data is unconfirmed; it becomes applicable only when something assigns true to
            // Result.
            Result = false;
            AttributeName = attributeName;
            AttributeValue = attributeValue;
        }
    }

    public static class ApplyAttributeValidation
    {
        /// <summary>
        /// The name is checked before the value, so only the first missing field is reported. Null
        /// and empty count the same. On either error the dialog is not closed, so the user can
        /// correct the choice.
        /// </summary>
        public static void Validation(
            ApplyAttributeData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            if (string.IsNullOrEmpty(data.AttributeName))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.SelectAttribute));
                return;
            }

            if (string.IsNullOrEmpty(data.AttributeValue))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.SelectAttributeValue));
                return;
            }

            dialog.CloseDialog();
        }
    }

    public static class ApplyAttributeDialogOperations
    {
        public interface IApplyAttributeDialog
        {
            void AddAttribute(AttributeInfo attrInfo);
            void FillAttributes(System.Collections.IList attributes);
            void FillValues(System.Collections.IList values);
        }

        public static void LoadAttributes(
            RepositorySpec repSpec,
            IProgressControls progressControls,
            IApplyAttributeDialog applyAttributeDialog)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.LoadingAttributes));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();

            // Assigned in the background delegate and handed to the dialog only after the
            // completion delegate confirms that there was no exception.
            System.Collections.IList attributes = null;

            waiter.Execute(
                delegate {
                    attributes = Plastic.API.FindAttributeTypes(repSpec);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    applyAttributeDialog.FillAttributes(attributes);
                });
        }

        public static void GetValuesForAttribute(
            RepositorySpec repSpec,
            string attributeName,
            IProgressControls progressControls,
            IApplyAttributeDialog applyAttributeDialog)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.LoadingAttributeValues));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();

            string[] values = null;

            waiter.Execute(
                delegate {
                    // The repository info is fetched first because the value lookup is keyed by
                    // server and repository id rather than by the repository spec.
                    RepositoryInfo repInfo =
                        Plastic.API.GetRepositoryInfo(repSpec);

                    values = AttributeValues.ForAttribute(
                        repSpec.Server, repInfo.Id, attributeName);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // On failure FillValues is skipped, so the dialog keeps whatever value list it
                    // showed before.
                    applyAttributeDialog.FillValues(values);
                });
        }

        public static void CreateAttribute(
            AttributeData createAttributeData,
            IWorkspaceWindow workspaceWindow,
            IProgressControls progressControls,
            IApplyAttributeDialog applyDialog)
        {
            // Returns unless the create dialog set Result, so a cancelled create makes no server
            // call.
            if (!createAttributeData.Result)
                return;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CreatingAttribute));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();

            AttributeInfo attrInfo = null;

            waiter.Execute(
                delegate {
                    attrInfo = Plastic.API.CreateAttribute(
                        createAttributeData.RepSpec,
                        createAttributeData.NewName,
                        createAttributeData.NewComment);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The new attribute is added to the open dialog directly instead of reloading
                    // the whole attribute list.
                    applyDialog.AddAttribute(attrInfo);

                    // workspaceWindow may be null; then only the dialog is updated and no view is
                    // refreshed.
                    if (workspaceWindow != null)
                        workspaceWindow.RefreshView(ViewType.AttributesView);
                });
        }
    }
}
