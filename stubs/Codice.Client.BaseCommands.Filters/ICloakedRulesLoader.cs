// Stand-in for ICloakedRulesLoader of the client core (Codice.Client.BaseCommands.Filters): the cloaked rules a
// merge into a workspace leaves out.
namespace Codice.Client.BaseCommands.Filters
{
    public interface ICloakedRulesLoader
    {
        bool IsCloaked(string serverPath);
    }
}
