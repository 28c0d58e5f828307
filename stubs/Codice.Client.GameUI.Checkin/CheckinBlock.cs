// Stand-in for the block of a check-in being uploaded (Codice.Client.GameUI.Checkin): its file and sizes.
namespace Codice.Client.GameUI.Checkin
{
    public class CheckinBlock
    {
        public string Path;
        public long UploadedSize;
        public long BlockSize;
    }
}
