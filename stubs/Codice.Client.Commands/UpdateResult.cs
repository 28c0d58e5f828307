// Stand-in for the client core's update result (Codice.Client.Commands): one report line a file the update could not write.
using System.Collections;

namespace Codice.Client.Commands
{
    public class UpdateResult : IUpdateResult
    {
        public readonly ArrayList Messages = new ArrayList();

        public IList GetMessages()
        {
            return Messages;
        }
    }
}
