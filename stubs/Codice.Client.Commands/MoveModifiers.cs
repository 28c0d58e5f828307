// Stand-in for MoveModifiers of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum MoveModifiers
    {
        DoNotLinkOnlyTheFileSystemObject,
        FileSystemOnly,
        Force,
        KeepPrivateOnMove,
        MoveAlreadyMovedItems,
        MoveJunctions,
        OverwriteDynamically,
        RemountAlreadyMovedDirectories,
        Silent
    }
}
