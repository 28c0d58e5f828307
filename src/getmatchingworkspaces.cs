/*
 * Finds a repository's workspaces in the spec-keyed lookup built by BuildProjectList. It looks up
 * the repository's own spec first. When a server alias is given and parses, it also looks up a
 * second spec built from the repository name reduced by GetLastPartFromSeparator('/') and the
 * alias's organization. Both results are joined and sorted by workspace name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.WorkspaceWindow.Home
{
    internal static class GetMatchingWorkspaces
    {
        internal static List<WorkspaceGuiEntry> For(
            RepositoryInfo repInfo,
            string serverAlias,
            Dictionary<RepositorySpec, List<WorkspaceGuiEntry>> workspacesCache)
        {
            List<WorkspaceGuiEntry> matchingWorkspaces = new List<WorkspaceGuiEntry>();

            // AddRange copies the cached list into a fresh one, so the appending and sorting below
            // never change the shared lookup.
            matchingWorkspaces.AddRange(
                GetWorkspacesByRepSpec(repInfo.GetRepSpec(),
                    workspacesCache));

            // A null alias skips the second lookup, so only the repository's own spec is used.
            if (serverAlias != null)
                matchingWorkspaces.AddRange(
                    GetWorkspacesByServerAlias(repInfo,
                        serverAlias, workspacesCache));

            return matchingWorkspaces.OrderBy(x => x.Info.Name).ToList();
        }

        static List<WorkspaceGuiEntry> GetWorkspacesByServerAlias(
            RepositoryInfo repInfo,
            string serverAlias,
            Dictionary<RepositorySpec, List<WorkspaceGuiEntry>> workspacesCache)
        {
            string userName;
            string organization;
            bool isUnitySlug = false;

            // An alias that TryGetDataFromServerAlias cannot parse adds no workspaces.
            if (!CloudServer.TryGetDataFromServerAlias(
                serverAlias, out isUnitySlug, out userName, out organization))
                return new List<WorkspaceGuiEntry>();

            string repName = GetRepositoryNameWithoutProject(repInfo.Name);

            RepositorySpec repSpec = RepositorySpec.BuildFromNameAndResolvedServer(
                repName,
                CloudServer.BuildFullyQualifiedName(organization));

            return GetWorkspacesByRepSpec(repSpec, workspacesCache);
        }

        static List<WorkspaceGuiEntry> GetWorkspacesByRepSpec(
            RepositorySpec repSpec,
            Dictionary<RepositorySpec, List<WorkspaceGuiEntry>> workspacesCache)
        {
            List<WorkspaceGuiEntry> result;

            // A hit returns the cached list itself; the callers here only read it.
            if (workspacesCache.TryGetValue(repSpec, out result))
                return result;

            return new List<WorkspaceGuiEntry>(); 
        }

        static string GetRepositoryNameWithoutProject(string repoFullName)
        {
            return repoFullName.GetLastPartFromSeparator('/');
        }
    }
}
