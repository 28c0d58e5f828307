/*
 * Checks FillMergeRequestsView against four reviews that the constructor creates once merge
 * requests are switched on in the GUI config. They are an open one with the current user as
 * reviewer, an open one without reviewers, a merged one with the current user as reviewer, and a
 * plain review with no merge request status. The nested Parts class serves as every panel the view
 * talks to, keeping the query text and the last list shown, and Counts collects the sidebar preset
 * counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.QueryViews.MergeRequests;
using Xunit;

using CodeReviewStatus = PlasticGui.WorkspaceWindow.Configuration.CodeReviewStatus;
using CmCodeReviewStatus = Codice.CM.Common.CodeReviewStatus;
using LegacyCodeReviewFilters = PlasticGui.WorkspaceWindow.QueryViews.CodeReviews.CodeReviewFilters;

namespace PlasticGui.Tests
{
    public class MergeRequestsListTests : RepositoryTest, IDisposable
    {
        public MergeRequestsListTests()
        {
            PlasticGuiConfigData config = PlasticGuiConfigData.GetDefaultPlasticGuiConfigData();
            config.MergeRequestEnabled = true;
            PlasticGuiConfig.InitAndSetConfigFileForTesting(config, PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);

            mMe = Plastic.API.GetCurrentUser(mRepSpec.Server).User;
            mNeedsMyReview = NewReview("needs my review", MergeRequestStatus.Open, true);
            NewReview("opened by me", MergeRequestStatus.Open, false);
            mMerged = NewReview("merged", MergeRequestStatus.Merged, true);
            NewReview("plain review", MergeRequestStatus.None, false);
        }

        /// <summary>
        /// Because the class lists IDisposable again, xUnit's Dispose call reaches this method,
        /// which resets the GUI config before running the base cleanup.
        /// </summary>
        public new void Dispose()
        {
            PlasticGuiConfig.ResetForTesting();
            base.Dispose();
        }

        [Fact]
        public void ListShowsOpenMergeRequestsAndReviewsAndAPresetNarrowsIt()
        {
            Parts parts = new Parts();
            FillMergeRequestsView view = new FillMergeRequestsView(parts, parts, parts);
            IFiltersPanel filtersPanel = Fake<IFiltersPanel>.Create();

            FillView(view, parts, filtersPanel);

            // By default the merged review is left out, while both open merge requests and the
            // plain review are shown.
            Assert.Equal(new[] { "needs my review", "opened by me", "plain review" }, parts.ShownTitles());
            Assert.False(view.CurrentFiltersMatch(MergeRequestsSidebarPreset.NeedsMyReview));

            // Applying the preset to the loaded data leaves only the open review where the current
            // user is a reviewer, and afterwards the view's filters match the preset.
            view.ApplyPresetToCachedData(MergeRequestsSidebarPreset.NeedsMyReview, parts, filtersPanel);

            Assert.Equal(new[] { "needs my review" }, parts.ShownTitles());
            Assert.True(view.CurrentFiltersMatch(MergeRequestsSidebarPreset.NeedsMyReview));
        }

        [Fact]
        public void UserAndLastActivityFiltersOfTheConfigurationNarrowTheList()
        {
            Parts parts = new Parts();
            FillMergeRequestsView view = new FillMergeRequestsView(parts, parts, parts);
            IFiltersPanel filtersPanel = Fake<IFiltersPanel>.Create();
            // These filters live in the workspace UI configuration that the fill reads, so
            // changing this object changes what the next fill or update shows.
            CodeReviewFilters filters = WorkspaceUIConfiguration.Get(mWkInfo).CodeReviewsViewFilters;
            filters.UserFilter = new UserFilter(new List<SEID> { new SEID("someone-else") }, null);
            filters.DateFilter = new DateFilter(SinceTimeType.OneWeekAgo, DateTime.Now, false, DateTime.Now, "week");

            FillView(view, parts, filtersPanel);
            Assert.Empty(parts.ShownTitles());
            // The fill rewrote the panel's query from the one-week date filter, replacing the
            // starting find reviews text.
            Assert.Equal("find reviews where modifieddate > '1 weeks ago'", ((IGetQueryText)parts).Get());

            filters.UserFilter = new UserFilter(new List<SEID> { mMe }, null);
            // UpdateView is enough to apply the changed user filter, bringing back all three
            // non-merged reviews.
            view.UpdateView(parts, filtersPanel);
            Assert.Equal(new[] { "needs my review", "opened by me", "plain review" }, parts.ShownTitles());

            filters.DateFilter = new DateFilter(
                SinceTimeType.PickDate, DateTime.Now.AddDays(1), false, DateTime.Now, "tomorrow");
            ((IQueryPanel)parts).LoadQuery(QueryConstants.BuildQueryFromLastActivityFilter("find reviews", filters.DateFilter));
            FillView(view, parts, filtersPanel);
            Assert.Empty(parts.ShownTitles());
        }

        [Fact]
        public void PendingFilterQueryListsTheReviewsStillUnderReview()
        {
            // Once the current user approves it, the first review drops out of the pending query's
            // result.
            Plastic.API.UpdateReviewer(mRepSpec, mNeedsMyReview.Id, mMe, CmCodeReviewStatus.Approved, string.Empty);
            Parts parts = new Parts();
            ((IQueryPanel)parts).LoadQuery(LegacyCodeReviewFilters.GetQueryForFilter(
                LegacyCodeReviewFilters.FilterTypes.Pending, null));

            FillView(new FillMergeRequestsView(parts, parts, parts), parts, Fake<IFiltersPanel>.Create());

            Assert.Equal(new[] { "opened by me", "plain review" }, parts.ShownTitles());
        }

        [Fact]
        public void PresetCountsQueryTheOpenMergeRequestsOfTheUser()
        {
            Counts counts = new Counts();

            MergeRequestsSidebarPresetOperations.RefreshCounts(mWkInfo, counts);

            // NeedsMyReview is 1 because the merged review does not count. OpenedByMe is 2 because
            // only the two Open reviews count, not the plain review with status None.
            Assert.Equal(1, counts.NeedsMyReview);
            Assert.Equal(2, counts.OpenedByMe);
        }

        [Fact]
        public void ReviewerStatusFilterKeepsTheReviewsWhereTheReviewerHasThatStatus()
        {
            Plastic.API.UpdateReviewer(mRepSpec, mNeedsMyReview.Id, mMe, CmCodeReviewStatus.Reviewed, string.Empty);
            Plastic.API.UpdateReviewer(mRepSpec, mMerged.Id, mMe, CmCodeReviewStatus.ReworkRequired, string.Empty);

            CodeReviewFilters filters = new CodeReviewFilters();
            // Starts from the view's default filters, so only the fields set below differ.
            FillMergeRequestsView.ResetToDefaults(filters);
            filters.MergeRequestStatusFilter = MergeRequestStatusFilter.Open | MergeRequestStatusFilter.Merged;
            filters.ReviewerFilter = new UserFilter(new List<SEID> { mMe }, "me");
            filters.ReviewersStatusFilter = CodeReviewStatus.Reviewed;

            List<object> reviews = ViewQueryResult.BuildRepObjectInfos(Plastic.API.FindQuery(mWkInfo, "find reviews"));

            // merged passes the Open|Merged status filter, but its reviewer status is
            // ReworkRequired, and opened by me has no reviewer, so only needs my review remains.
            Assert.Equal(new[] { "needs my review" }, FillMergeRequestsView.FilterObjects(reviews, filters)
                .Select(review => ((ReviewInfo)review).Title).ToArray());
        }

        /// <summary>
        /// Parts supplies the query text and receives the shown list, and a guihelp file under the
        /// temporary folder backs the help events.
        /// </summary>
        void FillView(FillMergeRequestsView view, Parts parts, IFiltersPanel filtersPanel)
        {
            view.FillView(parts, mWkInfo, null, Fake<IProgressControls>.Create(), GuiHelp.ForPlastic(),
                GuiHelpEvents.InitFromFile(Path.Combine(mTempFolder, "guihelp")),
                Fake<ShowHelp.IHelpPanel>.Create(), filtersPanel, parts);
        }

        /// <summary>
        /// Creates a review with the given merge request status and, when asked, adds the current
        /// user as its reviewer; the server's copy is returned.
        /// </summary>
        ReviewInfo NewReview(string title, MergeRequestStatus status, bool reviewedByMe)
        {
            ReviewInfo review = new ReviewInfo();
            review.Title = title;
            review.MergeRequestStatus = status;
            review = Plastic.API.CreateReview(mRepSpec, review);

            if (reviewedByMe)
                Plastic.API.AddReviewer(mRepSpec, review.Id, mMe);

            return review;
        }

        class Parts : IGetQueryText, IGetFilter, FillMergeRequestsView.IShowContentView,
            FillMergeRequestsView.IMergeRequestsList, IQueryPanel
        {
            /// <summary>
            /// Titles are sorted so the assertions don't depend on the order the view passes
            /// reviews in; call this only after Fill, since mShown starts null.
            /// </summary>
            internal string[] ShownTitles()
            {
                return mShown.Select(review => ((ReviewInfo)review).Title).OrderBy(title => title).ToArray();
            }

            string IGetQueryText.Get() { return mQuery; }
            /// <summary>
            /// LoadQuery and Get share mQuery, so a query loaded by a test or by the view is the
            /// one the next fill reads.
            /// </summary>
            void IQueryPanel.LoadQuery(string query) { mQuery = query; }
            void IQueryPanel.UpdateBeginningQuery(string query) { }
            Filter IGetFilter.Get() { return new Filter(string.Empty); }
            void IGetFilter.Clear() { }
            void FillMergeRequestsView.IShowContentView.ShowContentPanel() { }
            void FillMergeRequestsView.IShowContentView.ShowEmptyStatePanel(bool areFiltersApplied) { }
            void FillMergeRequestsView.IMergeRequestsList.Fill(
                IList<object> reviews, List<object> reviewsToSelect, Filter filter)
            {
                mShown = reviews;
            }

            IList<object> mShown;
            string mQuery = "find reviews";
        }

        class Counts : MergeRequestsSidebarPresetOperations.IUpdatePresetCounts
        {
            internal int NeedsMyReview;
            internal int OpenedByMe;

            void MergeRequestsSidebarPresetOperations.IUpdatePresetCounts.UpdateNeedsMyReviewCount(int count)
            {
                NeedsMyReview = count;
            }

            void MergeRequestsSidebarPresetOperations.IUpdatePresetCounts.UpdateOpenedByMeCount(int count)
            {
                OpenedByMe = count;
            }
        }

        readonly SEID mMe;
        readonly ReviewInfo mNeedsMyReview;
        readonly ReviewInfo mMerged;
    }
}
