/*
 * Copies a contributor file to a chosen path, showing any failure through the shared exception
 * display and returning false instead of throwing.
 */
namespace MergetoolGui.Merge
{
    public static class ContributorSaver
    {
        public static bool SaveFileAs(
            string sourceFile, string dstFile)
        {

            try
            {
                System.IO.File.Copy(sourceFile, dstFile, true);
                // Gives the copy the current time rather than the source's last-write time.
                System.IO.File.SetLastWriteTime(dstFile, System.DateTime.Now);
            }
            catch (System.Exception ex)
            {
                Codice.Client.Common.Threading.ExceptionsHandler.
                    DisplayException(ex);
                return false;
            }
            return true;
        }
    }
}
