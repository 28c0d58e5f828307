/*
 * Contract with one parameterless Get that returns an untyped object.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public interface IGetWorkingObject
    {
        object Get();
    }
}
