/*
 * Groups views by view kind so that RefreshView can call Refresh on every view registered for one
 * kind. An entry exists only while at least one view is registered for that kind.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow
{
    public class RefreshableViews
    {
        /// <summary>
        /// Duplicates are kept, so a view added twice is refreshed twice.
        /// </summary>
        public void Add(ViewType viewType, IRefreshableView view)
       {
            List<IRefreshableView> refreshableViews;
            if (mRefreshableViews.TryGetValue(
                    viewType, out refreshableViews))
            {
                refreshableViews.Add(view);
                return;
            }

            refreshableViews = new List<IRefreshableView>();
            refreshableViews.Add(view);

            mRefreshableViews.Add(viewType, refreshableViews);
        }

        public void Remove(ViewType viewType, IRefreshableView view)
        {
            List<IRefreshableView> refreshableViews;
            if (!mRefreshableViews.TryGetValue(
                    viewType, out refreshableViews))
                return;

            // Removes one occurrence of the view. Once a kind's list is empty its key is dropped,
            // and RefreshView for that kind then does nothing.
            refreshableViews.Remove(view);

            if (refreshableViews.Count > 0)
                return;

            mRefreshableViews.Remove(viewType);
        }

        public void RefreshView(ViewType viewType)
        {
            List<IRefreshableView> refreshableViews;
            if (!mRefreshableViews.TryGetValue(
                    viewType, out refreshableViews))
                return;

            // Refreshes views in the order they were added, synchronously on the caller's thread.
            foreach (IRefreshableView refreshableView in refreshableViews)
            {
                refreshableView.Refresh();
            }
        }

        public void Clear()
        {
            mRefreshableViews.Clear();
        }

        Dictionary<ViewType, List<IRefreshableView>> mRefreshableViews =
            new Dictionary<ViewType, List<IRefreshableView>>();
    }
}
