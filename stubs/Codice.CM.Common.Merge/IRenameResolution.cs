// Stand-in for IRenameResolution of the client core (Codice.CM.Common.Merge): a conflict solved by renaming the source item.
namespace Codice.CM.Common.Merge
{
    public interface IRenameResolution
    {
        void RenameDestination(string newName);
    }
}
