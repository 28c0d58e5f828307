// Stand-in for UnityUrl of the client core (Codice.CM.Common): the documentation pages the product links to.
namespace Codice.CM.Common
{
    public static class UnityUrl
    {
        public static class Documentation
        {
            public static string ReleaseAndRemoveLock()
            {
                return "https://docs.unity.com/ugs/en-us/manual/devops/manual/lock-files";
            }
        }
    }
}
