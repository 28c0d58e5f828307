// Stand-in for MergePathOperations of the client core (Codice.Client.BaseCommands.Merge): parts of repository paths.
namespace Codice.Client.BaseCommands.Merge
{
    public static class MergePathOperations
    {
        public static string GetName(string cmPath)
        {
            return cmPath.Substring(cmPath.LastIndexOf('/') + 1);
        }
    }
}
