namespace MergetoolGui.Merge
{
    public class ConflictState
    {
        public bool SourceSelected;
        public bool BaseSelected;
        public bool DestinationSelected;

        public Codice.CM.Client.Differences.Merge.ConflictManagerInfo Conflict;

        public ConflictState(
            Codice.CM.Client.Differences.Merge.ConflictManagerInfo conflict)
        {
            Conflict = conflict;
            foreach (Codice.CM.Client.Differences.Merge.ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (contributor.Type == Codice.CM.Client.Differences.Diff.ContributorTypes.Source)
                {
                    SourceSelected = contributor.Selected;
                }

                if (contributor.Type == Codice.CM.Client.Differences.Diff.ContributorTypes.Base)
                {
                    BaseSelected = contributor.Selected;
                }

                if (contributor.Type == Codice.CM.Client.Differences.Diff.ContributorTypes.Destination)
                {
                    DestinationSelected = contributor.Selected;
                }
            }
        }
    }
}
