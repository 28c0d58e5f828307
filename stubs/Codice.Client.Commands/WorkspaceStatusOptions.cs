// Stand-in for WorkspaceStatusOptions of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum WorkspaceStatusOptions
    {
        None = 0,
        ExcludePrivateContentAdded = 1,
        PendingChanges = 2,
        FilterShelvedChanges = 4,
        ReplaceLocalIds = 8,
        ReturnRootIfNoChanges = 1 << 4,
        ReturnRootAsChanged = 1 << 5,
        ReturnChangeTypes = 1 << 6,
        FindAdded = 1 << 7,
        FindChanged = 1 << 8,
        FindCheckouts = 1 << 9,
        FindCopied = 1 << 10,
        FindDeleted = 1 << 11,
        FindLocallyDeleted = 1 << 12,
        FindMoved = 1 << 13,
        FindPrivates = 1 << 14,
        FindReplaced = 1 << 15,
        ShowIgnoredItems = 1 << 16,
        ShowCloakedItems = 1 << 17,
        ShowChangedHiddenItems = 1 << 18,
        CalculateLocalMoves = 1 << 19,
        SplitModifiedMoved = 1 << 20
    }
}
