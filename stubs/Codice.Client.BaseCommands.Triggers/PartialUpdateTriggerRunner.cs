// Stand-in for PartialUpdateTriggerRunner of the client core (Codice.Client.BaseCommands.Triggers), which is not part of this project.
namespace Codice.Client.BaseCommands.Triggers
{
    public class PartialUpdateTriggerRunner
    {
    }
}
