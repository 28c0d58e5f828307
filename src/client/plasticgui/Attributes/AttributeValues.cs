/*
 * Lists the values to offer for an attribute. Values parsed from the attribute's comment come
 * first. A comment carrying the default marker but no values yields an empty list. Otherwise the
 * values already used for the attribute are fetched from the server. Failed server lookups are
 * logged as warnings and treated as no data.
 */
using System;
using System.Collections;
using System.Linq;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Attributes
{
    public static class AttributeValues
    {
        /// <summary>
        /// If the comment parses to any values, they are returned without fetching the attribute's
        /// used values.
        /// </summary>
        public static string[] ForAttribute(
            string server,
            RepId repId,
            string attributeName)
        {
            AttributeInfo attrInfo = GetAttribute(server, repId, attributeName);

            string[] values = ParseDefaultValues(attrInfo);

            if (values != null && values.Length > 0)
                return values;

            // A marked comment with nothing parsed means an explicit empty list, so the server's
            // used values are not consulted.
            if (attrInfo != null && AttributeDefaultValues.HasDefaultMarker(attrInfo.Comment))
                return new string[0];

            IList valuesList = GetValuesFromServer(server, repId, attributeName);

            if (valuesList == null)
                return new string[0];

            // Each entry is cast to string, which throws if the server returns a non-string item.
            return valuesList.Cast<string>().ToArray();
        }

        static IList GetValuesFromServer(
            string server, RepId repId, string attributeName)
        {
            try
            {
                return Plastic.API.GetValuesForAttribute(server, repId, attributeName);
            }
            catch (Exception ex)
            {
                mLog.WarnFormat(
                    "Unable to retrieve current values of attribute '{0}', repo {1}, server '{2}': {3}",
                    attributeName, repId, server, ex.Message);

                return null;
            }
        }

        static AttributeInfo GetAttribute(
            string server, RepId repId, string attributeName)
        {
            try
            {
                return Plastic.API.GetAttribute(server, repId, attributeName);
            }
            catch (Exception ex)
            {
                mLog.WarnFormat(
                    "Unable to retrieve attribute info for '{0}', repo {1}, server '{2}': {3}",
                    attributeName, repId, server, ex.Message);

                return null;
            }
        }

        /// <summary>
        /// A null attribute or empty comment yields an empty array, which ForAttribute treats the
        /// same as no defaults.
        /// </summary>
        static string[] ParseDefaultValues(AttributeInfo attrInfo)
        {
            if (attrInfo == null || string.IsNullOrEmpty(attrInfo.Comment))
                return new string[0];

            return AttributeDefaultValues.Parse(attrInfo.Comment);
        }

        static readonly ILog mLog = LogManager.GetLogger("AttributeValues");
    }
}
