/*
 * Builds absolute API URIs by resolving a relative path against a base URI, and can fill
 * composite-format placeholders in that path with URL-encoded arguments.
 */
using System;
using System.Net;

namespace PlasticGui.Api
{
    internal static class PlasticApiUris
    {
        internal static Uri GetFullUri(Uri baseUri, string partialUri)
        {
            return new Uri(baseUri, partialUri);
        }

        internal static Uri GetFullUri(Uri baseUri, string partialUri, params string[] args)
        {
            // Each argument is encoded before formatting, so an argument "a b" placed into {0}
            // becomes "a+b" and a slash inside an argument does not add a path segment.
            string[] encodedArgs = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
                encodedArgs[i] = WebUtility.UrlEncode(args[i]);

            string argsUri = string.Format(partialUri, encodedArgs);
            return new Uri(baseUri, argsUri);
        }
    }
}
