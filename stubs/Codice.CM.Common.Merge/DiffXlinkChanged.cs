// Stand-in for DiffXlinkChanged of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class DiffXlinkChanged : DiffChanged
    {
        public Codice.CM.Common.Tree.Xlink Xlink;
    }
}
