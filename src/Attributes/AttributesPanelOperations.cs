/*
 * Loads and applies the attributes of one repository object through a panel. Each server call runs
 * on a background waiter, and its result is handled in a completion callback. Refresh disables the
 * apply button, fetches the realizations, and on success re-enables the button and fills the
 * panel. ApplyAttribute does nothing unless the dialog data is confirmed; it writes through
 * AttributePanelOperations.SetAttribute and then calls Refresh, so the panel reloads from the
 * server. A missing apply-attribute permission is reported inline and leaves the button disabled,
 * while any other failure re-enables the button and goes to the general exception display.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.EventTracking;

namespace PlasticGui.WorkspaceWindow.Attributes
{
    public static class AttributesPanelOperations
    {
        public interface IAttributesPanel
        {
            void Fill(AttributeRealizationInfo[] attributeRealizations);
            void EnableApplyAttributesButton();
            void DisableApplyAttributesButton();
        }

        public static void Refresh(
            RepositorySpec repSpec,
            long objId,
            IProgressControls progressControls,
            IAttributesPanel attributesPanel)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingAttributes));

            // The button stays disabled for the whole load and is re-enabled only on success or on
            // a failure that is not the permission case.
            attributesPanel.DisableApplyAttributesButton();

            // Assigned by the background delegate and read only by the completion delegate.
            AttributeRealizationInfo[] attributeRealizations = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate {
                    attributeRealizations = Plastic.API.GetAttributeRealizations(repSpec, objId);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        // Without the permission, every apply would fail the same way, so the
                        // error is shown in the progress area and the button is left disabled.
                        if (IsApplyAttrPermissionException(waiter.Exception))
                        {
                            progressControls.ShowError(
                                ExceptionsHandler.GetCorrectExceptionMessage(
                                    waiter.Exception));
                            return;
                        }
                        
                        attributesPanel.EnableApplyAttributesButton();
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    attributesPanel.EnableApplyAttributesButton();
                    attributesPanel.Fill(attributeRealizations);
                });
        }

        public static void ApplyAttribute(
            RepositorySpec repSpec,
            long objId,
            ApplyAttributeData applyAttributeData,
            IProgressControls progressControls,
            IAttributesPanel attributesPanel)
        {
            // Result starts false in the ApplyAttributeData constructor, so data that was never
            // confirmed by the dialog changes nothing.
            if (!applyAttributeData.Result)
                return;

            TrackFeatureUseEvent.For(repSpec, "apply attribute");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ApplyingAttribute));

            attributesPanel.DisableApplyAttributesButton();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate {
                    // SetAttribute returns quietly when the attribute name is not found in the
                    // repository, so reaching the completion callback without an exception does
                    // not prove that a value was written.
                    AttributePanelOperations.SetAttribute(repSpec, objId,
                        applyAttributeData.AttributeName,
                        applyAttributeData.AttributeValue);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        attributesPanel.EnableApplyAttributesButton();
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Refresh re-enables the button itself, so it is not re-enabled on this path.
                    Refresh(repSpec, objId, progressControls, attributesPanel);
                });
        }

        /// <summary>
        /// Returns true only for a CmSecurityAclException whose Permissions string equals the
        /// ApplyAttribute permission name. Any other exception type returns false.
        /// </summary>
        static bool IsApplyAttrPermissionException(System.Exception ex)
        {
            if (!(ex is CmSecurityAclException))
                return false;

            return ((CmSecurityAclException)ex).Permissions ==
                Permissions.ApplyAttribute.ToString();
        }
    }
}
