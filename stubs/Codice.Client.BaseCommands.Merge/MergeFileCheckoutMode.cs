// Stand-in for MergeFileCheckoutMode of the client core (Codice.Client.BaseCommands.Merge): whether merged files are checked out.
namespace Codice.Client.BaseCommands.Merge
{
    public enum MergeFileCheckoutMode
    {
        Normal,
        Skip,
        DoNotCheckOutFiles
    }
}
