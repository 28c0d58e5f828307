// Stand-in for UnityUrl of the client core (Codice.CM.Common): addresses of the vendor's web pages the product links to.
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

        public static class UnityDashboard
        {
            public static class Plastic
            {
                public static string GetForConfigureLockRules(string organization)
                {
                    return string.Format(
                        "https://dashboard.vendor.example/devops/organizations/{0}/lock-rules",
                        organization);
                }
            }
        }
    }
}
