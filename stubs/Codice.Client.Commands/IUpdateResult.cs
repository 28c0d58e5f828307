// Stand-in for IUpdateResult of the client core (Codice.Client.Commands): the messages an update leaves.
using System.Collections;
using System.Collections.Generic;

namespace Codice.Client.Commands
{
    public interface IUpdateResult
    {
        IList GetMessages();

        List<string> GetUpdatedItems();

        bool HasErrors();
    }
}
