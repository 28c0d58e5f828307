/*
 * Changes and deletes single attribute realizations shown in a panel, and provides the
 * SetAttribute helper that AttributesPanelOperations also calls. Each action records a feature-use
 * event, shows progress, runs the server call on a background waiter, and in the completion
 * callback either displays the error or updates the panel: it leaves edit mode after a change or
 * removes the row after a delete. Deletion first asks the user for confirmation, with the value
 * shown on one line and cut to VALUE_PREVIEW_LIMIT characters.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.EventTracking;

namespace PlasticGui.WorkspaceWindow.Attributes
{
    public static class AttributePanelOperations
    {
        public interface IAttributePanel
        {
            void DisableEditionMode();
            void Remove();
        }

        /// <summary>
        /// Maximum number of characters of an attribute value shown in the delete prompt before
        /// "..." is appended.
        /// </summary>
        const int VALUE_PREVIEW_LIMIT = 120;

        public static void ChangeAttributeValue(
            RepositorySpec repSpec,
            AttributeRealizationInfo attribute,
            string attributeValue,
            IProgressControls progressControls,
            IAttributePanel attributePanel)
        {
            TrackFeatureUseEvent.For(repSpec, "change attribute value");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SettingAttributeValue));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate {
                    SetAttribute(repSpec,
                        attribute.SourceObject.Id,
                        attribute.AttributeName,
                        attributeValue);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Edit mode is left only on success; after an error the panel stays editable,
                    // so the value can be sent again.
                    attributePanel.DisableEditionMode();
                });
        }

        public static void DeleteAttribute(
            RepositorySpec repSpec,
            AttributeRealizationInfo attribute,
            IProgressControls progressControls,
            IAttributePanel attributePanel)
        {
            // Declining returns before the event is tracked and before any server call.
            if (!UserWantsToDeleteAttribute(attribute))
                return;

            TrackFeatureUseEvent.For(repSpec, "delete attribute from object");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeletingAttribute));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate {
                    Plastic.API.DeleteAttributeFromObject(repSpec, attribute);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The row is removed only after the server delete succeeded.
                    attributePanel.Remove();
                });
        }

        internal static void SetAttribute(
            RepositorySpec repSpec,
            long objId,
            string attributeName,
            string attributeValue)
        {
            // Resolves the attribute type by name. -1 means no such attribute, and the method
            // returns without throwing, so callers see this as success.
            long attrId = Plastic.API.GetAttributeIdForRepository(repSpec, attributeName);

            if (attrId == -1)
                return;

            Plastic.API.SetAttribute(repSpec, attrId, objId, attributeValue);
        }

        static bool UserWantsToDeleteAttribute(AttributeRealizationInfo attribute)
        {
            // Returns the user's answer to a yes question whose text shows the attribute name and
            // a shortened value.
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmDeleteAttributeCaption),
                string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteAttributeWarning),
                    attribute.AttributeName,
                    TruncateForPrompt(attribute.Value)),
                PlasticLocalization.GetString(PlasticLocalization.Name.YesButton));
        }

        /// <summary>
        /// Null or empty gives an empty string. Example: a 200-character value with line breaks
        /// becomes one line of its first 120 characters plus "...", 123 characters in all, while a
        /// value of exactly 120 characters is returned whole.
        /// </summary>
        static string TruncateForPrompt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Each character is replaced separately, so a \r\n pair becomes two spaces.
            string singleLine = value.Replace('\r', ' ').Replace('\n', ' ');
            return singleLine.Length > VALUE_PREVIEW_LIMIT
                ? singleLine.Substring(0, VALUE_PREVIEW_LIMIT) + "..."
                : singleLine;
        }
    }
}
