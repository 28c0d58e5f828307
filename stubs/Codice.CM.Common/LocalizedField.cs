// Stand-in for LocalizedField of the client core (Codice.CM.Common): the names of the fields the argument checks report.
namespace Codice.CM.Common
{
    public static class LocalizedField
    {
        public static string GetRepNameField()
        {
            return "repository name";
        }

        public static string GetWkNameField()
        {
            return "workspace name";
        }

        public static string GetWkPathField()
        {
            return "workspace path";
        }

        public static string GetRepSpecField()
        {
            return "repository spec";
        }

        public static string GetMkNameField()
        {
            return "label name";
        }

        public static string GetBrNameField()
        {
            return "branch name";
        }
    }
}
