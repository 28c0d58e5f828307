/*
 * Runs text searches over the branch explorer's branch, changeset and label shapes, keeps the
 * matching shapes in order with a current position, and drives navigation between them. FindItems
 * clears the previous results, matches the pattern against each shape's caption through
 * SearchMatch, sorts the partial matches with VirtualShapeComparer and stores them in the nested
 * SearchResults. The nested class owns the result list and the current index, and sets the
 * IsSearchResult and IsCurrentSearchResult flags on the shapes. The Focus methods move that index
 * and hand the new current shape to the IBrExNavigate callback. SetWorkspaceUIConfiguration must
 * be called before the first non-empty search, because matching reads the display options from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.BranchExplorer.Search
{
    public class BranchExplorerSearch
    {
        public interface IBrExNavigate
        {
            void NavigateToShape(IVirtualShape shape, bool animate = true);
        }

        /// <summary>
        /// One-based position for display: internal index 0 reports 1, and an empty result set
        /// reports 0 rather than 1.
        /// </summary>
        public int CurrentSearchIndex
        {
            get
            {
                if (mSearchResults == null || mSearchResults.Count == 0)
                    return 0;

                return mSearchResults.CurrentSearchIndex + 1;
            }
        }

        public int TotalSearchResults
        {
            get
            {
                if (mSearchResults == null)
                    return 0;

                return mSearchResults.Count;
            }
        }

        private readonly SearchResults mSearchResults = new SearchResults();

        /// <summary>
        /// getShapes is invoked again on every search, so each search sees the shapes of the
        /// current layout rather than a snapshot taken here.
        /// </summary>
        public BranchExplorerSearch(IBrExNavigate brExNavigate, Func<IEnumerable> getShapes)
        {
            mBrExNavigate = brExNavigate;
            mGetShapes = getShapes;
        }

        public void SetWorkspaceUIConfiguration(WorkspaceUIConfiguration workspaceUIConfiguration)
        {
            mConfig = workspaceUIConfiguration;
        }

        public List<IVirtualShape> GetSearchResults()
        {
            return mSearchResults.GetSearchResults();
        }

        public IVirtualShape GetCurrentSearchResult()
        {
            return mSearchResults.GetCurrentSearchResult();
        }

        /// <summary>
        /// Clearing runs before the pattern is stored because ClearSearchResults resets
        /// mCurrentPattern to null. A null or empty pattern therefore just clears the results and
        /// remembers no pattern.
        /// </summary>
        public void FindItems(string searchPattern)
        {
            ClearSearchResults();
            mCurrentPattern = searchPattern;

            if (string.IsNullOrEmpty(searchPattern))
                return;

            SearchItems(searchPattern);
        }

        /// <summary>
        /// Returns true only when the pattern differs from the stored one and the search was run
        /// again. A repeated identical pattern leaves the results and the current position as they
        /// are.
        /// </summary>
        public bool FindItemsIfChanged(string searchPattern)
        {
            if (searchPattern == mCurrentPattern)
                return false;

            FindItems(searchPattern);
            return true;
        }

        /// <summary>
        /// Runs the stored pattern again so the results match shapes in a rebuilt layout. The
        /// pattern is passed as an argument, so the reset inside FindItems does not lose it.
        /// </summary>
        public void RefreshCurrentSearch()
        {
            if (string.IsNullOrEmpty(mCurrentPattern))
                return;

            FindItems(mCurrentPattern);
        }

        /// <summary>
        /// Replaces the stored list and current shape without touching any shape flags; callers set
        /// those flags on the new shapes themselves.
        /// </summary>
        public void UpdateSearchResults(
            List<IVirtualShape> newSearchResults, IVirtualShape newSearchResult)
        {
            mSearchResults.UpdateSearchResults(newSearchResults, newSearchResult);
        }

        /// <summary>
        /// Each Focus method does nothing when there are no results, which keeps the list indexing
        /// in SearchResults within range.
        /// </summary>
        public void FocusFirstSearchResult()
        {
            if (!mSearchResults.HasSearchResults())
                return;

            mSearchResults.GoToFirstSearchResult();
            mBrExNavigate.NavigateToShape(mSearchResults.GetCurrentSearchResult());
        }

        public void FocusNextSearchResult()
        {
            if (!mSearchResults.HasSearchResults())
                return;

            mSearchResults.GoToNextSearchResult();
            mBrExNavigate.NavigateToShape(mSearchResults.GetCurrentSearchResult());
        }

        public void FocusPreviousSearchResult()
        {
            if (!mSearchResults.HasSearchResults())
                return;

            mSearchResults.GoToPreviousSearchResult();
            mBrExNavigate.NavigateToShape(mSearchResults.GetCurrentSearchResult());
        }

        public void ClearSearchResults()
        {
            mCurrentPattern = null;
            // The copy is needed because GetSearchResults returns the live internal list, which
            // the next call empties. Without it the previously highlighted shapes would not be
            // redrawn and would keep showing as results.
            List<IVirtualShape> previousResults = new List<IVirtualShape>(mSearchResults.GetSearchResults());

            mSearchResults.ClearSearchResults();

            InvalidateVisualShapes(previousResults);
        }

        /// <summary>
        /// A "br:", "cs:" or "lb:" prefix limits the search to branches, changesets or labels and
        /// is stripped before matching. Any other pattern, including one that merely contains those
        /// letters later, searches all three types.
        /// </summary>
        void SearchItems(string searchPattern)
        {
            if (HasBranchPrefix(searchPattern))
            {
                SearchObjects(RemovePrefix(searchPattern),
                    FindVirtualShape.GetShapesOfType(mGetShapes.Invoke(), ShapeType.Branch));
                return;
            }

            if (HasChangesetPrefix(searchPattern))
            {
                SearchObjects(RemovePrefix(searchPattern),
                    FindVirtualShape.GetShapesOfType(mGetShapes.Invoke(), ShapeType.Changeset));
                return;
            }

            if (HasLabelPrefix(searchPattern))
            {
                SearchObjects(RemovePrefix(searchPattern),
                    FindVirtualShape.GetShapesOfType(mGetShapes.Invoke(), ShapeType.Label));
                return;
            }

            HashSet<ShapeType> shapeTypes = new HashSet<ShapeType> {
                ShapeType.Branch, ShapeType.Changeset, ShapeType.Label};
            SearchObjects(searchPattern, FindVirtualShape.GetShapesOfTypes(mGetShapes.Invoke(), shapeTypes));
        }

        /// <summary>
        /// A shape that matches its text exactly is put ahead of the sorted partial matches, so the
        /// first result is the exact hit. For example, pattern "task1" places a shape captioned
        /// "task1" before shapes captioned "task10" and "task11".
        /// </summary>
        void SearchObjects(string pattern, List<IVirtualShape> shapes)
        {
            IVirtualShape exactMatch = null;
            List<IVirtualShape> matches = new List<IVirtualShape>();
            foreach (IVirtualShape shape in shapes)
            {
                bool isExact = false;

                if (!SearchMatch.Matches(pattern, (CaptionedObjectDrawInfo)shape.DrawInfo,
                        mConfig.DisplayOptions,
                        out isExact))
                    continue;

                // If several shapes match exactly, each later one overwrites exactMatch, so the
                // last one seen is kept.
                if (isExact)
                {
                    exactMatch = shape;
                    continue;
                }

                matches.Add(shape);
            }

            matches.Sort(new VirtualShapeComparer());

            if (exactMatch != null)
                matches.Insert(0, exactMatch);

            // The new results are added after the earlier Clear, and invalidating them makes their
            // highlight appear.
            mSearchResults.SetSearchResults(matches);

            InvalidateVisualShapes(matches);
        }

        static void InvalidateVisualShapes(List<IVirtualShape> virtualShapes)
        {
            foreach (IVirtualShape virtualShape in virtualShapes)
            {
                virtualShape.InvalidateVisual();
            }
        }

        /// <summary>
        /// Drops the three-character prefix. A bare "br:" yields an empty pattern, and an empty
        /// pattern is found in every caption, so all shapes of that type become results.
        /// </summary>
        static string RemovePrefix(string pattern)
        {
            if (string.IsNullOrEmpty(pattern) || pattern.Length <= 3)
                return string.Empty;

            return pattern.Substring(3);
        }

        static bool HasBranchPrefix(string pattern)
        {
            return pattern.StartsWith("br:");
        }

        static bool HasChangesetPrefix(string pattern)
        {
            return pattern.StartsWith("cs:");
        }

        static bool HasLabelPrefix(string pattern)
        {
            return pattern.StartsWith("lb:");
        }

        /// <summary>
        /// Supplied once in the constructor: the navigation callback and the source of the current
        /// shapes.
        /// </summary>
        readonly IBrExNavigate mBrExNavigate;
        readonly Func<IEnumerable> mGetShapes;

        /// <summary>
        /// Last pattern searched, or null after a clear; FindItemsIfChanged and
        /// RefreshCurrentSearch compare against it or rerun it.
        /// </summary>
        string mCurrentPattern;
        WorkspaceUIConfiguration mConfig;

        /// <summary>
        /// Holds the ordered result list and the index into it. The index is meaningful only while
        /// the list is non-empty, and it is reset to 0 whenever the list is cleared or replaced.
        /// </summary>
        internal class SearchResults
        {
            int mCurrentSearchResultIndex = 0;
            List<IVirtualShape> mSearchResults = new List<IVirtualShape>();

            internal int Count
            {
                get { return mSearchResults.Count; }
            }

            internal int CurrentSearchIndex
            {
                get { return mCurrentSearchResultIndex; }
            }

            internal bool HasSearchResults()
            {
                return mSearchResults.Count > 0;
            }

            internal List<IVirtualShape> GetSearchResults()
            {
                return mSearchResults;
            }

            internal IVirtualShape GetCurrentSearchResult()
            {
                // Returns null rather than indexing when the list is empty.
                return HasSearchResults() ? mSearchResults[mCurrentSearchResultIndex] : null;
            }

            /// <summary>
            /// Resets both flags on every stored shape before dropping them, so no shape keeps a
            /// highlight after it stops being a result.
            /// </summary>
            internal void ClearSearchResults()
            {
                foreach (IVirtualShape searchResult in mSearchResults)
                {
                    searchResult.IsSearchResult = false;
                    searchResult.IsCurrentSearchResult = false;
                }

                mCurrentSearchResultIndex = 0;
                mSearchResults.Clear();
            }

            /// <summary>
            /// Only IsSearchResult is set here; no shape becomes current until one of the GoTo
            /// methods runs.
            /// </summary>
            internal void SetSearchResults(List<IVirtualShape> searchResults)
            {
                foreach (IVirtualShape searchResult in searchResults)
                    searchResult.IsSearchResult = true;

                mSearchResults.AddRange(searchResults);
            }

            /// <summary>
            /// The new current shape is located by reference in the new list; with no current shape
            /// the index stays 0.
            /// </summary>
            internal void UpdateSearchResults(
                List<IVirtualShape> newSearchResults, IVirtualShape newSearchResult)
            {
                mCurrentSearchResultIndex = 0;
                mSearchResults.Clear();

                if (newSearchResults.Count == 0)
                    return;

                mSearchResults.AddRange(newSearchResults);

                if (newSearchResult == null)
                    return;

                mCurrentSearchResultIndex = newSearchResults.IndexOf(newSearchResult);
            }

            /// <summary>
            /// Marks the first result as current; the caller has already checked that the list is
            /// non-empty.
            /// </summary>
            internal void GoToFirstSearchResult()
            {
                mCurrentSearchResultIndex = 0;
                mSearchResults[mCurrentSearchResultIndex].IsCurrentSearchResult = true;
            }

            /// <summary>
            /// Clears the flag on the old current shape, then advances with wrap-around: with 5
            /// results, index 4 goes to (4 + 1) % 5 = 0.
            /// </summary>
            internal void GoToNextSearchResult()
            {
                mSearchResults[mCurrentSearchResultIndex].IsCurrentSearchResult = false;
                mCurrentSearchResultIndex = Mod(mCurrentSearchResultIndex + 1, mSearchResults.Count);
                mSearchResults[mCurrentSearchResultIndex].IsCurrentSearchResult = true;
            }

            internal void GoToPreviousSearchResult()
            {
                mSearchResults[mCurrentSearchResultIndex].IsCurrentSearchResult = false;
                // Adding Count before subtracting keeps the left operand non-negative, because C#
                // % keeps the sign of a negative operand. With 5 results, index 0 goes to (0 + 5 -
                // 1) % 5 = 4, the last result.
                mCurrentSearchResultIndex = Mod(mCurrentSearchResultIndex + mSearchResults.Count - 1,
                    mSearchResults.Count);
                mSearchResults[mCurrentSearchResultIndex].IsCurrentSearchResult = true;
            }

            static int Mod(int a, int n)
            {
                return a % n;
            }
        }
    }
}
