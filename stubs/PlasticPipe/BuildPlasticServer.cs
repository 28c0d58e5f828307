// Stand-in for the client core's builder of server addresses (PlasticPipe): "[scheme://][organization@]host[:port]".
namespace PlasticPipe
{
    public class BuildPlasticServer
    {
        public PlasticServer FromString(string server)
        {
            PlasticServer result = new PlasticServer();
            string address = server;

            int schemeEnd = address.IndexOf("://");
            if (schemeEnd >= 0)
                address = address.Substring(schemeEnd + 3);

            int organizationEnd = address.IndexOf('@');
            if (organizationEnd >= 0)
            {
                result.Organization = address.Substring(0, organizationEnd);
                address = address.Substring(organizationEnd + 1);
            }

            int portStart = address.LastIndexOf(':');
            int port;
            if (portStart >= 0 && int.TryParse(address.Substring(portStart + 1), out port))
            {
                result.Port = port;
                address = address.Substring(0, portStart);
            }

            result.Host = address;
            return result;
        }
    }
}
