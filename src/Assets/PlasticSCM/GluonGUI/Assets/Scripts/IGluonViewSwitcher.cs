/*
 * Declares one call that switches the Gluon GUI to its incoming changes view.
 */
namespace PlasticGui.Gluon
{
    public interface IGluonViewSwitcher
    {
        void ShowIncomingChangesView();
    }
}
