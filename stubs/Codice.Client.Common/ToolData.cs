// Stand-in for ToolData of the client core (Codice.Client.Common): a diff or merge tool of client.conf, chosen
// by file type and extensions.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class ToolData
    {
        public EnumRevisionType FileType;
        public string FileExtensions;
        public string[] Tools;
    }
}
