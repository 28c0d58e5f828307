// Stand-in for DeleteDeleteWarning of the client core (Codice.CM.Common.Merge): an item both contributors deleted.
namespace Codice.CM.Common.Merge
{
    public class DeleteDeleteWarning
    {
        public DiffChanged SrcDelete;
        public DiffChanged DstDelete;
    }
}
