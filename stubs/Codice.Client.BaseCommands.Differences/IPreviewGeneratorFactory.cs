// Stand-in for IPreviewGeneratorFactory of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
namespace Codice.Client.BaseCommands.Differences
{
    public interface IPreviewGeneratorFactory
    {
    }
}
