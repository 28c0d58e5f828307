// Stand-in for CaptionedObjectDrawInfo of the client core (Codice.Client.BaseCommands.BranchExplorer): a placed object with a caption.
namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class CaptionedObjectDrawInfo : ObjectDrawInfo
    {
        public string Caption;
    }
}
