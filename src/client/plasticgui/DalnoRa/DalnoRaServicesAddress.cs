using System;

using Codice.Utils;

namespace PlasticGui.DalnoRa
{
    // The services' base address can be set in dalnoraservices.conf of the configuration folder:
    // the endpoints keep their paths and go to that address instead.
    public static class DalnoRaServicesAddress
    {
        public static string For(string endpoint)
        {
            string baseAddress = URLUtils.GetUrlFromConfigFile(CONFIG_FILE);

            if (string.IsNullOrEmpty(baseAddress))
                return endpoint;

            return new Uri(new Uri(baseAddress), new Uri(endpoint).PathAndQuery).ToString();
        }

        const string CONFIG_FILE = "dalnoraservices.conf";
    }
}
