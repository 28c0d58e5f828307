/*
 * Fills a panel with a changeset's metadata after resolving the owner's user name on a background
 * waiter. A progress indicator is shown while the name loads and hidden when the load ends. If the
 * lookup fails, the error is displayed and the name falls back to the localized Unknown text, so
 * the panel is filled in both cases.
 */
using Codice.CM.Common;
using Codice.Client.Common.Threading;

using Codice.Client.Commands;

using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public static class CalculateChangesetMetadata
    {
        public interface IPanel
        {
            void Fill(DiffViewObjectMetadata metadata);
        }

        public static void ForDisplay(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            IPanel view,
            IProgressControls progressControls)
        {
            // Captured by both delegates: written on the background thread and read in the
            // completion callback.
            string userName = string.Empty;

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Loading));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    userName = Plastic.API.GetUserName(repSpec.Server, csetInfo.Owner);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        userName = PlasticLocalization.GetString(PlasticLocalization.Name.Unknown);
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }

                    view.Fill(ShowChangesetDiffsDataCalculator.BuildMetadata(
                        repSpec, csetInfo, userName));
                });
        }
    }
}
