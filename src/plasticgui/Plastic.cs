/*
 * Static, settable slots holding the core API, configuration API and web REST API implementations
 * that the rest of the code reads through Plastic.
 */
using Codice.Client.Common.WebApi;

namespace PlasticGui
{
    public static class Plastic
    {
        public static IPlasticAPI API { get; set; }

        public static IPlasticConfigAPI ConfigAPI { get; set; }

        public static IPlasticWebRestApi WebRestAPI { get; set; }
    }
}
