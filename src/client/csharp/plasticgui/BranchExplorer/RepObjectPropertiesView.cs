/*
 * Produces the display strings for the properties of a selected repository object: name,
 * repository, creation date, owner, replication source, GUID and comment. Every getter is static
 * and returns an empty string where a value is absent rather than null. The replication source is
 * shown only when all reported sources agree.
 */
using System.Collections.Generic;

using PlasticGui;
using static PlasticGui.Plastic;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class RepObjectPropertiesView
    {
        /// <summary>
        /// Checks are by runtime type, and any type not listed yields an empty string.
        /// </summary>
        public static string GetName(RepObjectInfo selectedObject)
        {
            if (selectedObject is ChangesetInfo)
                return GetChangesetName((ChangesetInfo)selectedObject);

            if (selectedObject is BranchInfo)
                return ((BranchInfo)selectedObject).BranchName;

            if (selectedObject is MarkerInfo)
                return ((MarkerInfo)selectedObject).Name;

            if (selectedObject is AttributeInfo)
                return ((AttributeInfo)selectedObject).Name;

            return string.Empty;
        }

        public static string GetRepositoryName(RepositorySpec repSpec)
        {
            return repSpec.ToDisplayString();
        }

        public static string GetCreationDateString(RepObjectInfo selectedObject)
        {
            // Doubled braces escape to literal braces. A configured format such as "yyyy-MM-dd"
            // therefore becomes "{0:yyyy-MM-dd}", which the next call applies to LocalTimeStamp.
            string dateFormat = string.Format("{{0:{0}}}",
                ClientConfig.Get().GetClientConfigData().
                    FindOutputDateFormat);

            return string.Format(dateFormat, selectedObject.LocalTimeStamp);
        }

        public static string GetOwner(string server, RepObjectInfo selectedObject)
        {
            return API.GetUserName(
                server,
                selectedObject.Owner);
        }

        /// <summary>
        /// Returns empty when there are no sources or when they disagree. Otherwise all sources are
        /// equal, so the first one stands for them all.
        /// </summary>
        public static string GetReplicationSource(
            RepositorySpec repSpec, RepObjectInfo selectedObject)
        {
            IList<ReplicationSourceInfo> replicationSources = API.
                GetReplicationSources(repSpec, selectedObject);

            if (replicationSources.Count == 0)
                return string.Empty;

            if (HasDifferentSources(replicationSources))
                return string.Empty;

            ReplicationSourceInfo replicatedFromInfo =
                GetSingleReplicationSourceInfo(replicationSources);

            if (replicatedFromInfo == null)
                return string.Empty;

            return GetReplicationSourceString(replicatedFromInfo);
        }

        public static string GetGuid(RepObjectInfo selectedObject)
        {
            // An all-zero GUID is shown as blank rather than as zeros.
            if (selectedObject.GUID == System.Guid.Empty)
                return string.Empty;

            return selectedObject.GUID.ToString();
        }

        public static string GetComment(RepObjectInfo selectedObject)
        {
            return selectedObject.Comment ?? string.Empty;
        }

        static ReplicationSourceInfo GetSingleReplicationSourceInfo(
            IList<ReplicationSourceInfo> replicationSources)
        {
            if (replicationSources.Count == 0)
                return null;

            return replicationSources[0];
        }

        static string GetChangesetName(ChangesetInfo changesetInfo)
        {
            // Id -1 is shown as "-" instead of a number.
            if (changesetInfo.ChangesetId == -1)
                return "-";

            return "" + changesetInfo.ChangesetId;
        }

        static string GetReplicationSourceString(ReplicationSourceInfo replicationSource)
        {
            return string.Format("{0}@{1}",
                replicationSource.RepositoryName,
                ResolveServer.ToDisplayString(replicationSource.Server));
        }

        /// <summary>
        /// Comparing neighbouring pairs is enough, because if each source equals the next then all
        /// are equal. A single source is never different.
        /// </summary>
        static bool HasDifferentSources(IList<ReplicationSourceInfo> replicationSources)
        {
            if (replicationSources.Count == 1)
                return false;

            for (int i = 0; i < replicationSources.Count - 1; i++)
            {
                if (!AreReplicationSourcesEqual(
                    replicationSources[i],
                    replicationSources[i + 1]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Two nulls count as equal and one null as different. Otherwise the sources are compared
        /// by their "repository@server" strings, ignoring case.
        /// </summary>
        static bool AreReplicationSourcesEqual(
            ReplicationSourceInfo x, ReplicationSourceInfo y)
        {
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            return System.Collections.CaseInsensitiveComparer.Default.Compare(
                GetReplicationSourceString(x),
                GetReplicationSourceString(y)) == 0;
        }
    }
}
