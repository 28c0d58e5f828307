/*
 * Conflict kinds between source and destination contributors, named by what each side did to an
 * element (added, changed, deleted or moved), plus divergent and cyclic moves and None.
 */
namespace Codice.CM.SemanticMerge.Gui.Model
{
    public enum ConflictType
    {
        None,
        AddedBothContributors,
        AddedOnSourceDeletedOnDestination,
        AddedOnSourceMovedOnDestination,
        ChangedBothContributors,
        ChangedOnSourceDeletedOnDestination,
        DeletedOnSourceAddedOnDestination,
        DeletedOnSourceChangedOnDestination,
        DeletedOnSourceDeletedOnDestination,
        DeletedOnSourceMovedOnDestination,
        DivergentMoved,
        MovedBothContributors,
        MovedBothContributorsCycle,
        MovedOnSourceAddedOnDestination,
        MovedOnSourceDeletedOnDestination
    }
}
