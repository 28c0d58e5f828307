// Stand-in for LocalizedField of the client core (Codice.Client.Common), which is not part of this project.
namespace Codice.Client.Common
{
    public static class LocalizedField
    {
        public static string GetRepNameField()
        {
            return "repository name";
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

        public static string GetWkNameField()
        {
            return "workspace name";
        }

        public static string GetSecuredPathField()
        {
            return "secured path";
        }

        public static string GetItemPathField()
        {
            return "item path";
        }

        public static string GetWkPathField()
        {
            return "workspace path";
        }
    }
}
