// Stand-in for EditionToken of the client core (Codice): the edition is told by a token file next to the program.
using System;
using System.IO;

namespace Codice
{
    public static class EditionToken
    {
        public static bool IsCloudEdition()
        {
            return File.Exists(Path.Combine(AppContext.BaseDirectory, "cloudedition.token"));
        }

        public static bool IsDvcsEdition()
        {
            return File.Exists(Path.Combine(AppContext.BaseDirectory, "dvcsedition.token"));
        }
    }
}
