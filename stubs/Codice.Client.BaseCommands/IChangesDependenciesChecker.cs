// Stand-in for IChangesDependenciesChecker of the client core (Codice.Client.BaseCommands): whether one change needs another.
namespace Codice.Client.BaseCommands
{
    public interface IChangesDependenciesChecker
    {
        bool DependsOn(ChangeInfo change, ChangeInfo candidate);
    }
}
