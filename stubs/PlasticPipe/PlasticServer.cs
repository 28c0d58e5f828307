// Stand-in for PlasticServer of the client core's transport (PlasticPipe): a server address taken apart.
namespace PlasticPipe
{
    public class PlasticServer
    {
        public string Host;
        public int Port;
        public string Organization;
    }
}
