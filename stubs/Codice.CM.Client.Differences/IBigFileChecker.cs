// Stand-in for the diff library's big-file check (Codice.CM.Client.Differences): whether a file is too big to diff.
namespace Codice.CM.Client.Differences
{
    public interface IBigFileChecker
    {
        bool IsBigFile(string extension, long size);
    }
}
