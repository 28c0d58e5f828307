// Stand-in for RevSpec of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class RevSpec
    {
        public long itemId;

        public long changesetNumber;
    }
}
