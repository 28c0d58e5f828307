// Stand-in for LabelDrawInfo of the client core (Codice.Client.BaseCommands.BranchExplorer): the labels of one changeset.
namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class LabelDrawInfo : CaptionedObjectDrawInfo
    {
        public BrExLabel[] Labels;
        public ChangesetDrawInfo Changeset;
    }
}
