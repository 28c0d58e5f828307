// Stand-in for WebadminAddress of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class WebadminAddress
    {
        public WebadminAddress(int port, bool bIsSsl)
        {
            Port = port;
            IsSsl = bIsSsl;
        }

        public readonly int Port;
        public readonly bool IsSsl;

        public bool IsHttps { get { return IsSsl; } }
    }
}
