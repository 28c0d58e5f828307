// Stand-in for EditionToken of the client core (Codice.Client.Common): the edition is told by a token file
// (cloudedition.token or dvcsedition.token) in the user's configuration folder.
using System.IO;

using Codice.Utils;

namespace Codice.Client.Common
{
    public static class EditionToken
    {
        public static bool IsCloudEdition()
        {
            return File.Exists(UserConfigFolder.GetConfigFile("cloudedition.token"));
        }

        public static bool IsDvcsEdition()
        {
            return File.Exists(UserConfigFolder.GetConfigFile("dvcsedition.token"));
        }
    }
}
