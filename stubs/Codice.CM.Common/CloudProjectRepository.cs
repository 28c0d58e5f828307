// Stand-in for CloudProjectRepository of the client core (Codice.CM.Common): repositories of a cloud project are named "project/repository".
namespace Codice.CM.Common
{
    public static class CloudProjectRepository
    {
        public static string GetProjectName(string repName)
        {
            int separator = repName.IndexOf('/');
            return separator > 0 ? repName.Substring(0, separator) : null;
        }
    }
}
