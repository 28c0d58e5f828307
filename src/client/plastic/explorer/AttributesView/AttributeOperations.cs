/*
 * Creates, edits and deletes repository attributes for the attributes view, and all three
 * operations share one pattern. Each records a feature-use event, shows a progress message and
 * hands the server calls to a thread waiter. The waiter's first delegate does the work and its
 * second runs afterwards. That second delegate hides the progress first. If waiter.Exception is
 * set it shows the error and stops; otherwise it refreshes the attributes view. The progress
 * controls and workspace window given to the constructor are shared by all three operations.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Attributes
{
    public class AttributeOperations
    {
        public AttributeOperations(
            IWorkspaceWindow workspaceWindow,
            IProgressControls progressControls)
        {
            mWorkspaceWindow = workspaceWindow;
            mProgressControls = progressControls;
        }

        /// <summary>
        /// Does nothing when createAttributeData.Result is false, so callers can pass the dialog
        /// outcome straight through; in that case no event is tracked and no progress is shown.
        /// </summary>
        public void CreateAttribute(AttributeData createAttributeData)
        {
            if (!createAttributeData.Result)
                return;

            TrackFeatureUseEvent.For(createAttributeData.RepSpec, "create attribute");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CreatingAttribute));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            AttributeInfo attributeInfo = null;
            waiter.Execute(
                delegate
                {
                    attributeInfo = PlasticGui.Plastic.API.CreateAttribute(
                        createAttributeData.RepSpec,
                        createAttributeData.NewName,
                        createAttributeData.NewComment);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWorkspaceWindow.RefreshView(ViewType.AttributesView);
                });
        }

        /// <summary>
        /// Sends only the parts that differ from attributeEditData.AttributeInfo. With an unchanged
        /// comment and name, no server call is made beyond the repository lookup, yet the view is
        /// still refreshed.
        /// </summary>
        public void EditAttribute(AttributeData attributeEditData)
        {
            if (!attributeEditData.Result)
                return;

            TrackFeatureUseEvent.For(attributeEditData.RepSpec, "edit attribute");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.EditingAttribute,
                    attributeEditData.NewName));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    RepositoryInfo repoInfo = PlasticGui.Plastic.API.GetRepositoryInfo(
                        attributeEditData.RepSpec);

                    // The comment is addressed by the attribute's current name, so this step runs
                    // before the rename below changes that name.
                    if (attributeEditData.NewComment !=
                        attributeEditData.AttributeInfo.Comment)
                    {
                        PlasticGui.Plastic.API.EditAttributeComment(
                            repoInfo,
                            attributeEditData.AttributeInfo.Name,
                            attributeEditData.NewComment);
                    }

                    // Renaming addresses the attribute by Id, so it does not depend on the old
                    // name. If the comment edit throws, the rename is skipped because the
                    // exception leaves the delegate.
                    if (attributeEditData.NewName !=
                        attributeEditData.AttributeInfo.Name)
                    {
                        PlasticGui.Plastic.API.RenameAttribute(
                            repoInfo,
                            attributeEditData.AttributeInfo.Id,
                            attributeEditData.NewName);
                    }
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWorkspaceWindow.RefreshView(ViewType.AttributesView);
                });
        }

        /// <summary>
        /// Expects parallel lists: repositories[i] holds attributesToDelete[i], so repositories
        /// needs at least as many entries as attributesToDelete. The tracking event uses only
        /// repositories[0].
        /// </summary>
        public void DeleteAttribute(
            IList<RepositorySpec> repositories,
            IList<AttributeInfo> attributesToDelete)
        {
            // Stops before any work if the user declines the confirmation, which is told how many
            // attributes are selected.
            if (!DeleteObjectsAlert.ShowAlert(attributesToDelete.Count))
                return;

            TrackFeatureUseEvent.For(repositories[0], "delete attribute");

            // Picks the singular or plural message by count and lists every name. For example,
            // attributes named status and owner give the plural message with "status, owner".
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    attributesToDelete.Count == 1 ?
                        PlasticLocalization.Name.DeletingAttribute :
                        PlasticLocalization.Name.DeletingAttributes,
                        string.Join(", ", attributesToDelete.Select(att => att.Name).ToArray())));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // Deletes in list order. If one deletion throws, the rest are not attempted,
                    // the ones already deleted stay deleted, and the error is shown below.
                    for (int i = 0; i < attributesToDelete.Count; ++i)
                    {
                        RepositoryInfo repoInfo = PlasticGui.Plastic.API.GetRepositoryInfo(
                            repositories[i]);
                        PlasticGui.Plastic.API.DeleteAttribute(
                            repoInfo,
                            attributesToDelete[i].Id);
                    }
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWorkspaceWindow.RefreshView(ViewType.AttributesView);
                });
        }

        IProgressControls mProgressControls;
        IWorkspaceWindow mWorkspaceWindow;
    }
}
