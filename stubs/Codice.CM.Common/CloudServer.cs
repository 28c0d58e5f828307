// Stand-in for CloudServer of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public static class CloudServer
    {
        public static readonly string[] Aliases = new string[] { "cloud" };

        public static string BuildFullyQualifiedName(string organization, string cloudAlias)
        {
            if (string.IsNullOrEmpty(organization))
                return organization;

            return string.Format("{0}@{1}", organization, cloudAlias);
        }
    }
}
