/*
 * Contract for a drawable branch explorer shape: its draw info and kind, selection and
 * search-highlight flags, and a request to redraw.
 */
using Codice.Client.BaseCommands.BranchExplorer;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public interface IVirtualShape
    {
        ObjectDrawInfo DrawInfo { get; }
        ShapeType ShapeType { get; }
        bool IsSelected { get; set; }
        bool IsSearchResult { get; set; }
        bool IsCurrentSearchResult { get; set; }

        void InvalidateVisual();
    }
}
