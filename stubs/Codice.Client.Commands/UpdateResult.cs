// Stand-in for the client core's update result (Codice.Client.Commands): one report line a file the update could not write.
using System.Collections;
using System.Collections.Generic;

namespace Codice.Client.Commands
{
    public class UpdateResult : IUpdateResult
    {
        public readonly ArrayList Messages = new ArrayList();

        public readonly List<string> UpdatedItems = new List<string>();

        public IList GetMessages()
        {
            return Messages;
        }

        public List<string> GetUpdatedItems()
        {
            return UpdatedItems;
        }

        public bool HasErrors()
        {
            return Messages.Count > 0;
        }
    }
}
