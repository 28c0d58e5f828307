// Stand-in for UndoCheckoutModifiers of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum UndoCheckoutModifiers
    {
        KeepLocal,
        LoadingDeletedChangeset,
        LocallyCheckedinToPrivate,
        OnlyFileSystemModified,
        Shelve,
        UndoChangesKeepLocalChanges,
        UpdateWorkspaceOnlyChangedFilesOfUndo,
        UseDateTime
    }
}
