// Stand-in for DiffAnnotation of the client core (Codice.CM.Client.Gui): a line of a revision shown in a branch or
// changeset diff, with the revision that last changed it and whether that change is part of the diff.
using Codice.Client.Commands;

namespace Codice.CM.Client.Gui
{
    public class DiffAnnotation
    {
        public AnnotatedLine Line;
        public bool IsChangedInDiff;
    }
}
