/*
 * Records, when built, which of a conflict's source, base and destination contributors are
 * selected, and keeps the conflict itself alongside those three flags.
 */
namespace MergetoolGui.Merge
{
    public class ConflictState
    {
        /// <summary>
        /// The flags are copies taken in the constructor and do not follow later changes to the
        /// contributors.
        /// </summary>
        public bool SourceSelected;
        public bool BaseSelected;
        public bool DestinationSelected;

        public ConflictManagerInfo Conflict;

        public ConflictState(
            ConflictManagerInfo conflict)
        {
            Conflict = conflict;
            // If several contributors share a type, the last one wins; a missing type leaves its
            // flag false.
            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (contributor.Type == Codice.CM.Client.Differences.Graphic.ContributorTypes.Source)
                {
                    SourceSelected = contributor.Selected;
                }

                if (contributor.Type == Codice.CM.Client.Differences.Graphic.ContributorTypes.Base)
                {
                    BaseSelected = contributor.Selected;
                }

                if (contributor.Type == Codice.CM.Client.Differences.Graphic.ContributorTypes.Destination)
                {
                    DestinationSelected = contributor.Selected;
                }
            }
        }
    }
}
