// Stand-in for ChildItem of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class ChildItem
    {
        public long FileItemId;

        public long FileRevisionId;

        public int ItemFSProtection;

        public bool IsDirectory;

        public string Name;

        public EnumRevisionType Type;
    }
}
