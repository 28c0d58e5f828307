/*
 * Brings a repository object (changeset, branch or label) into view in the branch explorer and
 * selects it, widening the date filter when the object is not currently drawn. If the view is
 * refreshing, the object is parked in mPendingObjectToShow and ShowPending retries it once the
 * layout is available. When a lookup misses, the date filter is widened once, the object is parked
 * again and the view is refreshed; a second miss restores the user's filter and posts a warning.
 * mDateFilterToRestore holds the filter that was in place before widening, and each restore clears
 * it so the filter is restored at most once.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class ShowObjectInBranchExplorer
    {
        public interface IView
        {
            RepositorySpec RepSpec { get; }
            WorkspaceUIConfiguration Config { get; }
            BrExLayout ExplorerLayout { get; }
            bool IsRefreshing { get; }
            bool CanWidenDateFilter { get; }

            void SelectObject(ObjectDrawInfo drawInfo);
            void SaveConfiguration();
            void LoadFiltersConfiguration();
            void Refresh();
            void ShowObjectNotVisibleWarning();
            void Post(Action action);
        }

        public ShowObjectInBranchExplorer(IView view)
        {
            mView = view;
        }

        /// <summary>
        /// Each new request resets the widening flag, so every object gets its own single chance to
        /// widen the filter.
        /// </summary>
        public void Show(RepObjectInfo objectToShow)
        {
            mbIsDateFilterWidenedToShow = false;

            if (mView.IsRefreshing)
            {
                mPendingObjectToShow = objectToShow;
                return;
            }

            ShowLoadedObject(objectToShow);
        }

        /// <summary>
        /// Returns true when the object was selected or a widening refresh was started. With
        /// nothing pending it restores any widened filter, because no further retry will happen.
        /// </summary>
        public bool ShowPending()
        {
            if (mPendingObjectToShow == null)
            {
                RestoreDateFilterAfterFailedShow();
                return false;
            }

            RepObjectInfo objectToShow = mPendingObjectToShow;
            mPendingObjectToShow = null;
            return ShowLoadedObject(objectToShow);
        }

        public void CancelPendingShow()
        {
            mPendingObjectToShow = null;
            RestoreDateFilterAfterFailedShow();
        }

        /// <summary>
        /// Returns true when the object was selected or when widening has been started, since the
        /// retry comes later through ShowPending. On success the saved filter is dropped, so the
        /// widened filter stays in place and the object remains visible.
        /// </summary>
        bool ShowLoadedObject(RepObjectInfo objectToShow)
        {
            ObjectDrawInfo drawInfo = GetDrawInfoToShow(mView.ExplorerLayout, objectToShow);
            if (drawInfo != null)
            {
                mDateFilterToRestore = null;
                mView.SelectObject(drawInfo);
                return true;
            }

            if (!mbIsDateFilterWidenedToShow)
            {
                mbIsDateFilterWidenedToShow = true;
                WidenDateFilterToShow(objectToShow);
                return true;
            }

            RestoreDateFilterAfterFailedShow();
            ShowObjectNotVisibleWarningDeferred();
            return false;
        }

        /// <summary>
        /// The warning is posted instead of shown directly, so it runs after the current work on
        /// the view has finished.
        /// </summary>
        void ShowObjectNotVisibleWarningDeferred()
        {
            mView.Post(mView.ShowObjectNotVisibleWarning);
        }

        /// <summary>
        /// The field is cleared before posting so that a second call cannot queue another restore.
        /// If the view is refreshing when the posted action runs, the filter is put back into the
        /// field so that a later call can restore it.
        /// </summary>
        void RestoreDateFilterAfterFailedShow()
        {
            if (mDateFilterToRestore == null)
                return;

            DateFilter dateFilterToRestore = mDateFilterToRestore;
            mDateFilterToRestore = null;

            mView.Post(() =>
            {
                if (mView.IsRefreshing)
                {
                    mDateFilterToRestore = dateFilterToRestore;
                    return;
                }

                mView.Config.DisplayOptions.DateFilter = dateFilterToRestore;
                mView.SaveConfiguration();
                mView.LoadFiltersConfiguration();
                mView.Refresh();
            });
        }

        /// <summary>
        /// The first delegate computes the object's date, and the second acts on the outcome. If
        /// the view started refreshing in between, the show is abandoned with a warning and the
        /// filter is restored. On success the object is parked and a refresh is requested, so the
        /// retry happens in ShowPending against the rebuilt layout.
        /// </summary>
        void WidenDateFilterToShow(RepObjectInfo objectToShow)
        {
            if (!mView.CanWidenDateFilter)
            {
                ShowObjectNotVisibleWarningDeferred();
                return;
            }

            DateTime objectDate = DateTime.MinValue;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                () =>
                {
                    objectDate = GetObjectDateToShow(objectToShow, mView.RepSpec);
                },
                () =>
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (mView.IsRefreshing)
                    {
                        RestoreDateFilterAfterFailedShow();
                        mView.ShowObjectNotVisibleWarning();
                        return;
                    }

                    if (!WidenDateFilter(objectDate))
                    {
                        mView.ShowObjectNotVisibleWarning();
                        return;
                    }

                    mPendingObjectToShow = objectToShow;
                    mView.Refresh();
                });
        }

        /// <summary>
        /// A label has no usable timestamp of its own here, so its changeset is fetched from the
        /// repository and that changeset's date is used. A changeset that cannot be found yields
        /// MinValue, which WidenDateFilter treats as unknown.
        /// </summary>
        static DateTime GetObjectDateToShow(RepObjectInfo objectToShow, RepositorySpec repSpec)
        {
            if (!(objectToShow is MarkerInfo))
                return objectToShow.LocalTimeStamp;

            ChangesetInfo changesetInfo = Plastic.API.GetChangesetInfoFromId(repSpec,
                ((MarkerInfo)objectToShow).Changeset);

            return changesetInfo == null ? DateTime.MinValue : changesetInfo.LocalTimeStamp;
        }

        /// <summary>
        /// Returns false when the date is unknown or the object already lies inside the visible
        /// range. Only the first widening records the original filter, so a restore returns to the
        /// user's setting and not to an intermediate one. An object older than the oldest visible
        /// changeset gets a new filter that starts one day before its date and has no end date. An
        /// object that is only past the end date keeps the current start and has its end date
        /// disabled.
        /// </summary>
        bool WidenDateFilter(DateTime objectDate)
        {
            if (objectDate == DateTime.MinValue)
                return false;

            DateFilter currentDateFilter = mView.Config.DisplayOptions.DateFilter;
            // With no layout or no changesets the oldest date is MaxValue, so any known object
            // date counts as needing the start to be extended.
            DateTime oldestVisibleChangesetDate = GetOldestVisibleChangesetDate(
                mView.ExplorerLayout?.ChangesetDraws);

            bool bNeedsSinceTimeExtension = objectDate < oldestVisibleChangesetDate;
            bool bNeedsEndTimeExtension = currentDateFilter.EndDateEnabled &&
                objectDate > CalculateSinceTime.AdjustToEndDate(currentDateFilter.EndDate);

            if (!bNeedsSinceTimeExtension && !bNeedsEndTimeExtension)
                return false;

            if (mDateFilterToRestore == null)
                mDateFilterToRestore = currentDateFilter;

            if (bNeedsSinceTimeExtension)
            {
                mView.Config.DisplayOptions.DateFilter = new DateFilter(
                    SinceTimeType.UntilToday,
                    CalculateSinceTime.AdjustToStartDate(objectDate.AddDays(-1)),
                    false,
                    DateTime.Now,
                    null);
            }
            else
            {
                mView.Config.DisplayOptions.DateFilter = new DateFilter(
                    currentDateFilter.SinceTimeType,
                    currentDateFilter.StartDate,
                    false,
                    currentDateFilter.EndDate,
                    currentDateFilter.FilterName);
            }

            mView.SaveConfiguration();
            mView.LoadFiltersConfiguration();
            return true;
        }

        /// <summary>
        /// Labels are looked up through the changeset they mark, and branches by GUID. Object types
        /// other than these three, or a missing layout, give null.
        /// </summary>
        static ObjectDrawInfo GetDrawInfoToShow(BrExLayout layout, RepObjectInfo objectToShow)
        {
            if (layout == null)
                return null;

            if (objectToShow is ChangesetInfo)
            {
                return FindDrawInfo.GetChangeset(layout.ChangesetDraws,
                    ((ChangesetInfo)objectToShow).ChangesetId);
            }

            if (objectToShow is BranchInfo)
            {
                return FindDrawInfo.GetBranch(layout.BranchDraws, objectToShow.GUID);
            }

            if (objectToShow is MarkerInfo)
            {
                return FindDrawInfo.GetLabel(layout.LabelDraws,
                    ((MarkerInfo)objectToShow).Changeset);
            }

            return null;
        }

        /// <summary>
        /// Returns MaxValue for a null or empty list, so nothing is treated as visible.
        /// </summary>
        static DateTime GetOldestVisibleChangesetDate(List<ChangesetDrawInfo> changesetDraws)
        {
            DateTime oldestChangesetDate = DateTime.MaxValue;

            if (changesetDraws == null)
                return oldestChangesetDate;

            foreach (ChangesetDrawInfo changesetDraw in changesetDraws)
            {
                DateTime changesetDate = ((BrExChangeset)changesetDraw.Tag).TimeStamp;

                if (changesetDate < oldestChangesetDate)
                    oldestChangesetDate = changesetDate;
            }

            return oldestChangesetDate;
        }

        readonly IView mView;

        bool mbIsDateFilterWidenedToShow;
        RepObjectInfo mPendingObjectToShow;
        DateFilter mDateFilterToRestore;
    }
}
