// Stand-in for ChangeDependencies of the client core (Codice.Client.BaseCommands): a change and the changes it can't go without.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands
{
    public class ChangeDependencies
    {
        public ChangeInfo Change;
        public List<ChangeInfo> Dependencies = new List<ChangeInfo>();
    }
}
