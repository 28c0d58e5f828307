// Stand-in for UnityUrl of the client core (Codice.Utils): addresses of the vendor's web pages.
namespace Codice.Utils
{
    public static class UnityUrl
    {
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
