// Stand-in for IsPlasticTool of the client core (Codice.Client.BaseCommands): tells the product's own diff/merge tools.
using System;
using System.IO;

namespace Codice.Client.BaseCommands
{
    public static class IsPlasticTool
    {
        public static bool CheckBinaryMerge(string program, string arguments)
        {
            string name = Path.GetFileNameWithoutExtension((program ?? string.Empty).Trim('"'));

            return string.Equals(name, "binmergetool", StringComparison.OrdinalIgnoreCase);
        }
    }
}
