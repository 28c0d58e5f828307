/*
 * Three ways of filtering items: by name, by extension or by full path.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public enum FilterActions
    {
        ByName,
        ByExtension,
        ByFullPath
    }
}
