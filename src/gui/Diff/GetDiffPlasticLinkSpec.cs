/*
 * Turns a diff web link into object specs made of a type prefix, the object name, and "@rep:" plus
 * the repository taken from the same URI. It scans the link's path for the segment named by the
 * LinkType's Description attribute followed by a slash. The segments after that one hold the
 * object name or the pair of names. Each conversion also records a feature-use event for the
 * repository.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Codice.Client.Common.EventTracking;
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.Diff
{
    public static class GetDiffPlasticLinkSpec
    {
        /// <summary>
        /// Each Description must match the URI path segment just before the object name; both
        /// lookups search for it with a trailing slash added.
        /// </summary>
        public enum LinkType
        {
            [Description("changesets")]
            Changeset,
            [Description("branches")]
            Branch,
            [Description("labels")]
            Label,
            [Description("shelvesets")]
            Shelveset
        }

        /// <summary>
        /// Example: a path ending in branches/main/task/diff gives segments "branches/", "main/",
        /// "task/" and "diff". The name starts as "main", then "/task" is appended, and the last
        /// segment "diff" is skipped, giving "br:main/task@rep:" plus the repository. Returns null
        /// if the type segment is absent, and needs at least two segments after it.
        /// </summary>
        public static string GetSpec(LinkType type, string argument)
        {
            Uri uri = new Uri(argument);

            StringBuilder spec = new StringBuilder();
            spec.Append(GetTypePrefix(type));

            int typeIndex = Array.IndexOf(uri.Segments, GetEnumDescription(type) + "/");

            if (typeIndex < 0)
                return null;

            spec.Append(HttpUtility.UrlDecode(uri.Segments[typeIndex + 1]).Trim('/'));

            if (!HttpUtility.UrlDecode(uri.Segments[typeIndex + 2]).Equals("diff"))
            {
                for (int i = typeIndex + 2; i < uri.Segments.Length - 1; i++)
                    spec.Append("/" + HttpUtility.UrlDecode(uri.Segments[i]).Trim('/'));
            }

            RepositorySpec repSpec = CreateRepSpecFromUri.GetRepSpecFromUri(uri);
            TrackFeatureUseEvent.For(repSpec, "click diff plastic link");
            spec.Append("@rep:" + repSpec);

            return spec.ToString();
        }

        /// <summary>
        /// Splits the segment after the type on ".." if present, otherwise on '-', and decodes each
        /// part afterwards. For changesets, "10..20" gives "cs:10@rep:R" and "cs:20@rep:R". At
        /// least two parts are required, and only the first two get the prefix and suffix.
        /// </summary>
        public static string[] GetTwoSpecs(LinkType type, string argument)
        {
            Uri uri = new Uri(argument);

            string typePrefix = GetTypePrefix(type);

            int typeIndex = Array.IndexOf(uri.Segments, GetEnumDescription(type) + "/");

            if (typeIndex < 0)
                return null;

            string specsSegment = uri.Segments[typeIndex + 1].Trim('/');
            string[] specs = specsSegment.Contains("..") ?
                specsSegment.Split(new string[] { ".." }, StringSplitOptions.None) :
                specsSegment.Split('-');

            RepositorySpec repSpec = CreateRepSpecFromUri.GetRepSpecFromUri(uri);
            TrackFeatureUseEvent.For(repSpec, "click diff plastic link");

            specs[0] = typePrefix + HttpUtility.UrlDecode(specs[0]) + "@rep:" + repSpec;
            specs[1] = typePrefix + HttpUtility.UrlDecode(specs[1]).Trim('/') + "@rep:" + repSpec;

            return specs;
        }

        /// <summary>
        /// Returns an empty string for any LinkType value not listed.
        /// </summary>
        static string GetTypePrefix(LinkType type)
        {
            string typePrefix = string.Empty;

            switch (type)
            {
                case LinkType.Changeset:
                    typePrefix = "cs:";
                    break;
                case LinkType.Branch:
                    typePrefix = "br:";
                    break;
                case LinkType.Label:
                    typePrefix = "lb:";
                    break;
                case LinkType.Shelveset:
                    typePrefix = "sh:";
                    break;
            }

            return typePrefix;
        }

        /// <summary>
        /// Reads the Description attribute by reflection, returning null when the member has none.
        /// </summary>
        static string GetEnumDescription(Enum value)
        {
            var type = value.GetType();

            DescriptionAttribute attribute =
              type.GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault()
              as DescriptionAttribute;

            return attribute != null ? attribute.Description : null;
        }
    }
}
