// Stand-in for CheckinProgress of the client core (Codice.Client.GameUI.Checkin), which is not part of this project.
namespace Codice.Client.GameUI.Checkin
{
    public class CheckinProgress
    {
        public long UploadedSize;
        public long SizeToUpload;
        public int FilesToUpload;
        public CheckinBlock CurrentCheckinBlock = new CheckinBlock();

        public string GetStatusStringForCheckin()
        {
            return string.Format("Checking in {0} files", FilesToUpload);
        }

        public string GetStatusStringForShelve()
        {
            return string.Format("Shelving {0} files", FilesToUpload);
        }
    }
}
