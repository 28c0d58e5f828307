// Stand-in for PathInConflictWarning of the client core (Codice.CM.Common.Merge): a change left out because its path
// is in a conflict.
namespace Codice.CM.Common.Merge
{
    public class PathInConflictWarning
    {
        public DiffChanged Diff;
    }
}
