/*
 * Exercises the branch explorer helpers over layouts computed by
 * Plastic.API.GetBranchExplorerLayout for a new repository. Each test points PLASTIC_CONFIG_FOLDER
 * at its own temporary folder, and Dispose deletes it. GetShapes turns a layout into plain shapes.
 * Small stubs record what search, selection and show-object code do with them: Navigator keeps the
 * shape navigated to, FocusListener the focused draw info, and View the selection and refresh
 * requests. The tests cover search and navigation, widening a date filter, focus after
 * unselecting, branch filters and background user name lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.BranchExplorer;
using PlasticGui.WorkspaceWindow.BranchExplorer.Search;
using PlasticGui.WorkspaceWindow.Configuration;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class BranchExplorerTests : IDisposable
    {
        public BranchExplorerTests()
        {
            // A GUID-named folder keeps each test's configuration apart.
            mTempFolder = Path.Combine(Path.GetTempPath(), "brex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            // The variable is process-wide, one more reason these tests share a non-parallel
            // collection.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();
            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = Plastic.API.CreateRepository(server, "game").GetRepSpec();

            mConfig = new WorkspaceUIConfiguration();
            mConfig.DisplayOptions = new DisplayOptions();
            // Full branch names make captions read "/main/task001", which the searches and
            // assertions rely on.
            mConfig.DisplayOptions.DisplayFullBranchNames = true;
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            // Recursive delete, since the config folder may hold files written during the test.
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void SearchSelectAndNavigateTheLayout()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "menu");
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", "level");
            // Labels changeset 0, the initial changeset of main.
            MarkerInfo label = Plastic.API.MkLabel(mRepSpec, "BL001", 0, "first");

            BrExLayout layout = GetLayout();
            List<IVirtualShape> shapes = GetShapes(layout);

            Navigator navigator = new Navigator();
            BranchExplorerSearch search = new BranchExplorerSearch(navigator, () => shapes);
            search.SetWorkspaceUIConfiguration(mConfig);
            // "br:/main/task" matches both task branches, giving the two results asserted below.
            search.FindItems("br:/main/task");
            // Focusing a result goes through Navigator.NavigateToShape, which stores the shape for
            // the assertions.
            search.FocusFirstSearchResult();

            Assert.Equal(2, search.TotalSearchResults);
            Assert.Equal("/main/task001", ((BranchDrawInfo)navigator.Shape.DrawInfo).Caption);

            FocusListener listener = new FocusListener();
            BranchExplorerSelection selection = new BranchExplorerSelection(listener);
            // false means a plain selection, replacing rather than adding to the current one.
            selection.SelectShape(navigator.Shape, false);
            BranchExplorerSelectedObjectResolver resolver =
                new BranchExplorerSelectedObjectResolver(mRepSpec, selection);

            // Selecting a single shape reports its draw info to the focus listener.
            Assert.Same(navigator.Shape.DrawInfo, listener.Focused);
            Assert.Equal("/main/task001", resolver.GetSelectedBranches()[0].Name);

            BranchDrawInfo mainDraw = FindDrawInfo.GetBranch(layout.BranchDraws, main.GUID);
            // Going down from main reaches the first child branch, task001.
            Assert.Same(navigator.Shape.DrawInfo, FindDrawInfo.GetObjectOnBottom(mainDraw, layout));
            // Main's last changeset carries the label, so the alternative object found there is
            // the label's draw info.
            LabelDrawInfo labelDraw = (LabelDrawInfo)FindDrawInfo.GetAlternativeObject(mainDraw.EndChangeset, layout);
            Assert.Equal("BL001", labelDraw.Caption);

            View view = new View(this, layout);
            // Show finds the label's draw info in the layout and hands it to View.SelectObject.
            new ShowObjectInBranchExplorer(view).Show(label);

            // The selected draw info is resolved back to the repository object it represents.
            MarkerExtendedInfo shown = (MarkerExtendedInfo)BranchExplorerObjectResolver.GetRepObjectInfo(
                mRepSpec, view.Selected);
            Assert.Equal("BL001", shown.Name);
            Assert.Equal("/main", shown.BranchName);
        }

        [Fact]
        public void ShowWidensTheDateFilterToReachAnOlderChangeset()
        {
            // A filter starting tomorrow leaves changeset 0 out of the layout.
            mConfig.DisplayOptions.DateFilter = new DateFilter(
                SinceTimeType.PickDate, DateTime.Now.AddDays(1), false, DateTime.Now, null);
            ChangesetInfo changeset = Plastic.API.GetChangesetInfoFromId(mRepSpec, 0);

            View view = new View(this, GetLayout());
            ShowObjectInBranchExplorer show = new ShowObjectInBranchExplorer(view);
            show.Show(changeset);

            // The changeset is not drawn, so Show cannot select it straight away.
            Assert.Empty(view.Layout.ChangesetDraws.FindAll(draw => draw.Guid == changeset.GUID));
            // Instead Show widens the date filter in mConfig and asks the view to refresh.
            Assert.True(view.Refreshed);
            // The filter's start now reaches back to the changeset's time stamp.
            Assert.True(mConfig.DisplayOptions.DateFilter.StartDate <= changeset.LocalTimeStamp);

            // Replacing the layout stands in for the refresh finishing; ShowPending then selects
            // the object Show kept.
            view.Layout = GetLayout();
            Assert.True(show.ShowPending());
            Assert.Equal(changeset.GUID, view.Selected.Guid);
        }

        [Fact]
        public void UnselectingOneOfTwoBranchesFocusesTheOneLeft()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "menu");
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", "level");
            List<IVirtualShape> shapes = GetShapes(GetLayout());
            IVirtualShape task001 = shapes.Find(s => s.DrawInfo is BranchDrawInfo && ((BranchDrawInfo)s.DrawInfo).Caption == "/main/task001");
            IVirtualShape task002 = shapes.Find(s => s.DrawInfo is BranchDrawInfo && ((BranchDrawInfo)s.DrawInfo).Caption == "/main/task002");

            FocusListener listener = new FocusListener();
            BranchExplorerSelection selection = new BranchExplorerSelection(listener);
            // task001 alone, then task002 added with true; with two shapes selected, nothing is
            // reported as focused.
            selection.SelectShape(task001, false);
            selection.SelectShape(task002, true);
            Assert.Null(listener.Focused);

            // Selecting task002 again with true takes it out, leaving task001 as the single
            // selection and focus.
            selection.SelectShape(task002, true);

            Assert.Same(task001.DrawInfo, listener.Focused);
        }

        [Fact]
        public void BranchFilterKeepsOnlyTheFilteredBranchesAndTheirChangesets()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "menu");
            // Only the task branch passes the filter; its id is also added to IndexedBranchIds.
            mConfig.DisplayOptions.BranchFilter = new BranchFilter(
                new List<Guid> { task.GUID }, new List<string> { task.Name }, null);
            mConfig.DisplayOptions.BranchFilter.IndexedBranchIds.Add(task.GUID);

            BrExLayout layout = GetLayout();

            // Main is filtered out, so the task branch is the only branch drawn. It has no
            // changesets of its own, and main's changeset goes with main.
            BranchDrawInfo branchDraw = Assert.Single(layout.BranchDraws);
            Assert.Equal("/main/task001", branchDraw.Caption);
            Assert.True(branchDraw.IsEmpty());
            Assert.Empty(layout.ChangesetDraws);
        }

        [Fact]
        public void UserNamesAreResolvedInTheBackground()
        {
            // Names are resolved off the calling thread, and UserNamesResolved signals completion.
            AsyncUserNameResolver resolver = new AsyncUserNameResolver(mRepSpec);
            ManualResetEventSlim resolved = new ManualResetEventSlim();
            resolver.UserNamesResolved += () => resolved.Set();
            SEID owner = Plastic.API.GetMainBranch(mRepSpec).Owner;

            resolver.RequestUserName(owner);

            // The ten-second bound makes the test fail instead of hanging if the event never
            // fires.
            Assert.True(resolved.Wait(TimeSpan.FromSeconds(10)));
            // Main is owned by the user who created the repository, the current OS user.
            Assert.Equal(Environment.UserName, resolver.GetResolvedUserName(owner));
        }

        /// <summary>
        /// Builds a layout with an empty filter collection and no working object, using the current
        /// display options; the tree output is dropped.
        /// </summary>
        BrExLayout GetLayout()
        {
            BrExTree tree;
            return Plastic.API.GetBranchExplorerLayout(
                null, mRepSpec, new FilterCollection(), mConfig.DisplayOptions,
                WorkingObjectInfo.Empty, out tree);
        }

        /// <summary>
        /// Shapes are listed branches first, then changesets, then labels, all unselected and not
        /// marked as search results.
        /// </summary>
        static List<IVirtualShape> GetShapes(BrExLayout layout)
        {
            List<IVirtualShape> result = new List<IVirtualShape>();
            foreach (BranchDrawInfo draw in layout.BranchDraws)
                result.Add(new Shape(draw, ShapeType.Branch));
            foreach (ChangesetDrawInfo draw in layout.ChangesetDraws)
                result.Add(new Shape(draw, ShapeType.Changeset));
            foreach (LabelDrawInfo draw in layout.LabelDraws)
                result.Add(new Shape(draw, ShapeType.Label));
            return result;
        }

        /// <summary>
        /// Holds only state; InvalidateVisual does nothing because nothing is drawn.
        /// </summary>
        class Shape : IVirtualShape
        {
            internal Shape(ObjectDrawInfo drawInfo, ShapeType shapeType)
            {
                DrawInfo = drawInfo;
                ShapeType = shapeType;
            }

            public ObjectDrawInfo DrawInfo { get; private set; }
            public ShapeType ShapeType { get; private set; }
            public bool IsSelected { get; set; }
            public bool IsSearchResult { get; set; }
            public bool IsCurrentSearchResult { get; set; }

            public void InvalidateVisual()
            {
            }
        }

        /// <summary>
        /// Keeps the last shape navigated to and ignores animate.
        /// </summary>
        class Navigator : BranchExplorerSearch.IBrExNavigate
        {
            internal IVirtualShape Shape;

            public void NavigateToShape(IVirtualShape shape, bool animate = true)
            {
                Shape = shape;
            }
        }

        class FocusListener : BranchExplorerSelection.IBranchExplorerFocusListener
        {
            internal ObjectDrawInfo Focused;

            public void OnFocusChanged(ObjectDrawInfo objecDrawInfo)
            {
                Focused = objecDrawInfo;
            }
        }

        /// <summary>
        /// IsRefreshing is always false and CanWidenDateFilter always true, so Show may widen the
        /// filter without waiting. Refresh only sets a flag, so the test must supply the new layout
        /// itself. Post runs the action at once on the calling thread.
        /// </summary>
        class View : ShowObjectInBranchExplorer.IView
        {
            internal View(BranchExplorerTests test, BrExLayout layout)
            {
                mTest = test;
                Layout = layout;
            }

            internal BrExLayout Layout;
            internal ObjectDrawInfo Selected;
            internal bool Refreshed;

            /// <summary>
            /// Both properties read the test's fields, so filter changes made by Show appear in
            /// mConfig.
            /// </summary>
            public RepositorySpec RepSpec { get { return mTest.mRepSpec; } }
            public WorkspaceUIConfiguration Config { get { return mTest.mConfig; } }
            public BrExLayout ExplorerLayout { get { return Layout; } }
            public bool IsRefreshing { get { return false; } }
            public bool CanWidenDateFilter { get { return true; } }

            public void SelectObject(ObjectDrawInfo drawInfo)
            {
                Selected = drawInfo;
            }

            public void SaveConfiguration()
            {
            }

            public void LoadFiltersConfiguration()
            {
            }

            public void Refresh()
            {
                Refreshed = true;
            }

            public void ShowObjectNotVisibleWarning()
            {
            }

            public void Post(Action action)
            {
                action();
            }

            readonly BranchExplorerTests mTest;
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceUIConfiguration mConfig;
    }
}
