// Stand-in for ClientConfigData of the client core (Codice.Client.Common), which is not part of this project.
namespace Codice.Client.Common
{
    public class ClientConfigData
    {
        public string FindOutputDateFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
