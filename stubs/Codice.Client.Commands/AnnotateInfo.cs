// Stand-in for AnnotateInfo of the client core (Codice.Client.Commands): the content of an annotated line and the
// revision it comes from.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class AnnotateInfo
    {
        public string Content;
        public RevisionInfo Rev;
        public bool IsMergeDstRev;
    }
}
