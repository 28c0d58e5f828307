// Stand-in for DirectoryUpdateMode of the client core (Codice.Client.Common.GameUI): whether a Gluon directory loads its new children.
namespace Codice.Client.Common.GameUI
{
    public enum DirectoryUpdateMode
    {
        Automatic,
        Manual
    }
}
