/*
 * Carries the search results, the current search result and the selection over from the previous
 * shapes to a rebuilt set of branch explorer shapes. Both old sets are indexed by VirtualShapeKey
 * Guids. Each new shape is checked against those indexes, its flags are set, and it is collected.
 * The collected lists are then pushed back into the search and selection handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.BranchExplorer.Search
{
    public class SearchAndSelectionUpdater
    {
        public static void Update(
            BranchExplorerSearch searchHandler,
            BranchExplorerSelection selectionHandler,
            Func<IEnumerable> getVirtualShapes)
        {
            // The old shapes are indexed before either handler is updated, because the updates
            // below replace the lists these indexes are built from.
            IndexedVirtualShapes indexedSearchResults = new IndexedVirtualShapes(
                searchHandler.GetSearchResults());

            IndexedVirtualShapes indexedSelectedVirtualShapes = new IndexedVirtualShapes(
                selectionHandler.GetSelectedShapes());

            List<IVirtualShape> newSelection = new List<IVirtualShape>();
            List<IVirtualShape> newSearchResults = new List<IVirtualShape>();

            IVirtualShape currentSearchResult = searchHandler.GetCurrentSearchResult();
            IVirtualShape newCurrentSearchResult = null;

            // The new results follow the enumeration order of the shapes, not the earlier sorted
            // order of the search.
            foreach (IVirtualShape virtualShape in getVirtualShapes.Invoke())
            {
                if (indexedSearchResults.Contains(virtualShape))
                {
                    virtualShape.IsSearchResult = true;
                    newSearchResults.Add(virtualShape);
                }

                if (indexedSelectedVirtualShapes.Contains(virtualShape))
                {
                    virtualShape.IsSelected = true;
                    newSelection.Add(virtualShape);
                }

                // Matching uses keys rather than references, since the rebuilt shapes are
                // different objects from the old current result.
                if (VirtualShapeKey.IsSameShape(currentSearchResult, virtualShape))
                {
                    virtualShape.IsCurrentSearchResult = true;
                    newCurrentSearchResult = virtualShape;
                }
            }

            searchHandler.UpdateSearchResults(newSearchResults, newCurrentSearchResult);

            // When nothing previously selected survives, the selection handler is left unchanged.
            if (newSelection.Count == 0)
                return;

            selectionHandler.UpdateSelectedShapes(newSelection);
        }
    }
}
