// Stand-in for SpecGenerator of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class SpecGenerator
    {
        public RepositorySpec GenRepositorySpec(bool bIsServerSpec, string repository, IUnityOrgResolver unityOrgResolver)
        {
            if (repository.IndexOf('@') < 0)
                return RepositorySpec.BuildFromNameAndResolvedServer(repository, ClientConfig.Get().GetDefaultServer());

            return RepositorySpec.Parse(repository);
        }

        public BaseRevSpec GenRevSpec(bool bIsServerSpec, string revSpec, IUnityOrgResolver unityOrgResolver)
        {
            const string REVID = "revid:";
            revSpec = revSpec.Replace("rev:revid:", REVID).Replace("@rep:", "@");

            if (revSpec.StartsWith("rev:itemid:"))
                return GenItemAtChangesetSpec(revSpec, unityOrgResolver);

            int repSeparator = revSpec.IndexOf('@');
            if (!revSpec.StartsWith(REVID) || repSeparator < 0)
                throw new NotSupportedException(string.Format("The revision spec '{0}' is not stood in", revSpec));

            BaseRevSpec result = new BaseRevSpec();
            result.revisionId = long.Parse(revSpec.Substring(REVID.Length, repSeparator - REVID.Length));
            result.repSpec = GenRepositorySpec(bIsServerSpec, revSpec.Substring(repSeparator + 1), unityOrgResolver);
            return result;
        }

        // "rev:itemid:N#cs:M@rep@server": the revision item N has in changeset M (none: revision id -1).
        BaseRevSpec GenItemAtChangesetSpec(string revSpec, IUnityOrgResolver unityOrgResolver)
        {
            string[] parts = revSpec.Substring("rev:itemid:".Length).Split(new char[] { '#', '@' }, 3);
            long itemId = long.Parse(parts[0]);

            BaseRevSpec result = new BaseRevSpec();
            result.repSpec = GenRepositorySpec(false, parts[2], unityOrgResolver);
            result.revisionId = -1;

            foreach (RevisionInfo revision in Codice.CM.Server.RepositoryServer.Get().GetRepository(
                result.repSpec.Server, result.repSpec.Name).GetTree(
                    long.Parse(parts[1].Substring("cs:".Length))).GetRevisionsByPath().Values)
            {
                if (revision.ItemId == itemId)
                    result.revisionId = revision.Id;
            }

            return result;
        }

        public AttributeSpec GenAttributeSpec(bool bIsServerSpec, string attrName, IUnityOrgResolver unityOrgResolver)
        {
            string name = attrName == null ? string.Empty : attrName.Trim();

            if (name.StartsWith("att:"))
                name = name.Substring("att:".Length);

            int repSeparator = name.IndexOf('@');
            if (repSeparator >= 0)
                name = name.Substring(0, repSeparator);

            if (name.Length == 0 || name.IndexOfAny(new char[] { ' ', '\'', '"' }) >= 0)
                return null;

            AttributeSpec result = new AttributeSpec();
            result.Name = name;
            return result;
        }

        public void ExceptIncorrectSpec(string attrName)
        {
            throw new InvalidOperationException(string.Format(
                "The spec '{0}' is not correct.", attrName));
        }

        public string GetSpecFromObjectInfo(string server, ObjectInfo obj, WorkspaceInfo wkInfo, IUnityOrgResolver unityOrgResolver)
        {
            SecuredPathInfo securedPath = obj as SecuredPathInfo;
            if (securedPath != null)
                return string.Format("securedpath:{0}@{1}", securedPath.Path, server);

            if (obj is RepositoryInfo)
                return string.Format("rep:{0}@{1}", ((RepositoryInfo)obj).Name, server);

            return "repserver:" + server;
        }

        // The spec of a branch, label, changeset or shelve (a changeset of negative id) of a repository.
        public static string GetSpecFromRepObjectInfo(
            RepositorySpec repSpec, ObjectInfo obj, WorkspaceInfo wkInfo, IUnityOrgResolver unityOrgResolver)
        {
            if (obj == null)
                return null;

            if (obj is BranchInfo)
                return string.Format("br:{0}@{1}", ((BranchInfo)obj).Name, repSpec);

            if (obj is MarkerInfo)
                return string.Format("lb:{0}@{1}", ((MarkerInfo)obj).Name, repSpec);

            long changesetId = ((ChangesetInfo)obj).ChangesetId;
            return changesetId < 0 ?
                string.Format("sh:{0}@{1}", -changesetId, repSpec) :
                string.Format("cs:{0}@{1}", changesetId, repSpec);
        }

        // "br:/main@repo@server", "lb:BL1@repo@server", "cs:12@repo@server", "sh:3@repo@server".
        public ObjectSpec GetObjectSpec(string spec, IUnityOrgResolver unityOrgResolver)
        {
            int prefixEnd = spec.IndexOf(':');
            int nameEnd = spec.IndexOf('@');
            if (prefixEnd <= 0 || nameEnd <= prefixEnd)
                throw new FormatException(string.Format("'{0}' is not an object spec", spec));

            string name = spec.Substring(prefixEnd + 1, nameEnd - prefixEnd - 1);
            string repPart = spec.Substring(nameEnd + 1);
            RepositorySpec repSpec = RepositorySpec.Parse(repPart.StartsWith("rep:") ? repPart.Substring(4) : repPart);

            switch (spec.Substring(0, prefixEnd))
            {
                case "br":
                    return new BranchSpec { repSpec = repSpec, name = name };
                case "lb":
                    return new MarkerSpec { repSpec = repSpec, name = name };
                case "cs":
                    return new ChangesetSpec { repSpec = repSpec, csNumber = long.Parse(name) };
                case "sh":
                    return new ShelveSpec { repSpec = repSpec, shNumber = long.Parse(name) };
            }

            throw new FormatException(string.Format("'{0}' is not an object spec", spec));
        }

        public ShelveSpec GenShelveSpec(bool bCheckSpec, string spec, IUnityOrgResolver unityOrgResolver)
        {
            return GetObjectSpec(spec, unityOrgResolver) as ShelveSpec;
        }

        public ChangesetSpec GenChangesetSpec(bool bCheckSpec, string spec, IUnityOrgResolver unityOrgResolver)
        {
            return GetObjectSpec(spec, unityOrgResolver) as ChangesetSpec;
        }

        public SpecGenerator()
        {
        }

        public SpecGenerator(RepositoryInfo repInfo)
        {
        }
    }
}
