/*
 * Turns a workspace view kind into the localized caption for its sidebar button. Each caption is
 * looked up through PlasticLocalization every time it is asked for. ForView handles the fixed view
 * kinds and sends the merge view to ForInitialMergeView. ForMergeView chooses a caption from the
 * merge type. Two cases also read state at call time: a GUI config flag and the edition check.
 */
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow
{
    public static class GetSidebarButtonText
    {
        public static string ForView(ViewType viewType)
        {
            // Nothing is cached here, so every call does a fresh lookup for its localization name.
            switch(viewType)
            {
                case ViewType.ItemsView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarItemsItem);
                case ViewType.PendingChangesView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarPendingChangesItem);
                case ViewType.BranchExplorerView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarBranchExplorerItem);
                case ViewType.ChangesetsView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarChangesetsItem);
                case ViewType.BranchesView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarBranchesItem);
                case ViewType.LabelsView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarLabelsItem);
                case ViewType.AttributesView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarAttributesItem);
                // MergeRequestEnabled is read from the GUI config on every call. True gives the
                // merge requests caption and false gives the code reviews caption, so a change to
                // the setting shows on the next call.
                case ViewType.MergeRequestsView:
                    return PlasticLocalization.GetString(PlasticGuiConfig.Get().
                        Configuration.MergeRequestEnabled ?
                            PlasticLocalization.Name.MainSidebarMergeRequestsItem :
                            PlasticLocalization.Name.MainSidebarCodereviewsItem);
                case ViewType.MergeRequestsNeedsMyReview:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarMergeRequestsNeedsMyReviewItem);
                case ViewType.MergeRequestsOpenedByMe:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarMergeRequestsOpenedByMeItem);
                case ViewType.SyncView:
                    // The local variable name is scoped to the whole switch block. Another case
                    // that declares a variable called name would not compile.
                    PlasticLocalization.Name name = Codice.Client.Common.EditionToken.IsCloudEdition() ?
                        PlasticLocalization.Name.MainSidebarPushPullItem :
                        PlasticLocalization.Name.MainSidebarSyncItem;

                    return PlasticLocalization.GetString(name);
                // Returns the same caption that ForMergeView gives for any merge type other than
                // IncomingMerge.
                case ViewType.MergeView:
                    return ForInitialMergeView();
                case ViewType.RepositoriesView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.RepositoriesViewTitle);
                case ViewType.WorkspacesView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.WorkspacesViewTitle);
                case ViewType.WorkspaceExplorerView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ExploreWorkspace);
                case ViewType.CheckinView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.CheckinViewTitle);
                // This view-title key is not the MainSidebarIncomingChangesItem key that
                // ForMergeView returns for an incoming merge.
                case ViewType.IncomingChangesView:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.IncomingChangesViewTitle);

                // Any ViewType value without a case gets an empty string instead of an exception,
                // so a new view kind needs its own case here to get a caption.
                default:
                    return string.Empty;
            }
        }

        public static string ForMergeView(EnumMergeType mergeType)
        {
            return mergeType == EnumMergeType.IncomingMerge ?
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MainSidebarIncomingChangesItem) :
                    ForInitialMergeView();
        }

        public static string ForInitialMergeView()
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MainSidebarMergeItem);
        }
    }
}
