// Stand-in for the load status of a Gluon configuration tree item (Codice.Client.Common.GameUI): loaded as on the
// branch head, loaded with an older revision, not loaded, or loaded but no longer on the head; in this sort order.
namespace Codice.Client.Common.GameUI
{
    public enum ConfigurationTreeNodeStatus
    {
        Loaded,
        OutOfDate,
        NotLoaded,
        DeletedOnServer
    }
}
