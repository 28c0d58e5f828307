/*
 * Keeps a registry of views grouped by ViewType, so a refresh request for a type reaches every
 * view registered under it. It also passes show and hide calls on to a single global progress
 * spinner. A list is created when the first view of a type is added and removed together with its
 * key once the list is empty, so every key maps to a non-empty list.
 */
using System.Collections.Generic;

using PlasticGui;

namespace GluonGui
{
    public class ViewHost : IRefreshView
    {

        /// <summary>
        /// ViewHost itself calls only SetText, Show and Hide on this interface.
        /// </summary>
        public interface IGlobalProgress
        {
            void Show();
            void Hide();
            void SetText(string text);
            void Dispose();
        }

        void IRefreshView.ForType(ViewType viewType)
        {
            RefreshView(viewType);
        }

        public void AddRefreshableView(ViewType viewType, IRefreshableView view)
        {
            List<IRefreshableView> viewsOfSpecifiedType;
            if (!mRefreshableViews.TryGetValue(viewType, out viewsOfSpecifiedType))
            {
                viewsOfSpecifiedType = new List<IRefreshableView>();
                mRefreshableViews.Add(viewType, viewsOfSpecifiedType);
            }
            // Duplicates are not checked: a view added twice is refreshed twice, and one removal
            // takes away only one of the copies.
            viewsOfSpecifiedType.Add(view);
        }

        public void RemoveRefreshableView(ViewType viewType, IRefreshableView view)
        {
            List<IRefreshableView> viewsOfSpecifiedType;
            if (!mRefreshableViews.TryGetValue(viewType, out viewsOfSpecifiedType))
                return;

            viewsOfSpecifiedType.Remove(view);
            if (viewsOfSpecifiedType.Count > 0)
                return;

            // Removing the key once its last view is gone keeps GetRefreshableView from indexing
            // an empty list.
            mRefreshableViews.Remove(viewType);
        }

        public IRefreshableView GetRefreshableView(ViewType viewType)
        {
            if (!mRefreshableViews.ContainsKey(viewType))
                return null;

            // When several views share a type, the one registered first is returned.
            return mRefreshableViews[viewType][0];
        }

        public void RefreshView(ViewType viewType)
        {
            List<IRefreshableView> viewsOfSpecifiedType;
            if (!mRefreshableViews.TryGetValue(viewType, out viewsOfSpecifiedType))
                return;

            // Views are refreshed in the order they were registered.
            foreach (IRefreshableView view in viewsOfSpecifiedType)
                view.Refresh();
        }

        public List<IRefreshableView> GetAllViews()
        {
            List<IRefreshableView> result = new List<IRefreshableView>();

            foreach (List<IRefreshableView> views in mRefreshableViews.Values)
                result.AddRange(views);
            
            return result;
        }

        public void SetGlobalProgressSpinner(IGlobalProgress spinner)
        {
            mGlobalProgress = spinner;
        }

        /// <summary>
        /// SetGlobalProgressSpinner must be called first; without it mGlobalProgress is null and
        /// this call throws NullReferenceException.
        /// </summary>
        public void ShowGlobalProgress(string progressText)
        {
            mGlobalProgress.SetText(progressText);
            mGlobalProgress.Show();
        }

        public void HideGlobalProgress()
        {
            mGlobalProgress.Hide();
        }

        Dictionary<ViewType, List<IRefreshableView>> mRefreshableViews = 
            new Dictionary<ViewType, List<IRefreshableView>>();
        IGlobalProgress mGlobalProgress;
    }
}
