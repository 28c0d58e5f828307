// Stand-in for ChangeInfo of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands
{
    public class ChangeInfo
    {
        public string GetExtension()
        {
            throw new NotSupportedException("GetExtension is not stood in");
        }
    }
}
