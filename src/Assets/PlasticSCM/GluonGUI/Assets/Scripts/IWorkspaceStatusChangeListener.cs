/*
 * Declares one callback for listeners told that the workspace status changed; it carries no data.
 */
namespace PlasticGui.Gluon
{
    public interface IWorkspaceStatusChangeListener
    {
        void OnWorkspaceStatusChanged();
    }
}
