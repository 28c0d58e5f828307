// Stand-in for AnnotatedLine of the client core (Codice.Client.Commands): a line of an annotated file, the revision
// that last changed it and its branch.
namespace Codice.Client.Commands
{
    public class AnnotatedLine
    {
        public AnnotateInfo AnnotateInfo;
        public string Branch;
        public string Author;

        public bool IsLocalChange()
        {
            return AnnotateInfo.Rev.CheckedOut;
        }
    }
}
