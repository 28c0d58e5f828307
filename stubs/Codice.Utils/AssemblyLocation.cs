// Stand-in for the product's client core (Codice.Utils): where an assembly is.
using System.IO;
using System.Reflection;

namespace Codice.Utils
{
    public static class AssemblyLocation
    {
        public static string GetAssemblyDirectory(Assembly assembly)
        {
            return Path.GetDirectoryName(assembly.Location);
        }
    }
}
