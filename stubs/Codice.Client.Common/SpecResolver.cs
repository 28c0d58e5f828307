// Stand-in for SpecResolver of the client core (Codice.Client.Common), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class SpecResolver : IObjectSpecResolver, IRepositorySpecResolver
    {
        RepositoryInfo IRepositorySpecResolver.GetRepInfo(RepositorySpec repSpec)
        {
            return GetRepository(repSpec).Info;
        }

        // Branches, labels and changesets are found in the in-process store.
        RepObjectInfo IObjectSpecResolver.GetObjectInfoFromSpec(ObjectSpec objectSpec)
        {
            BranchSpec branch = objectSpec as BranchSpec;
            if (branch != null)
                return GetRepository(branch.repSpec).FindBranch(branch.name);

            MarkerSpec label = objectSpec as MarkerSpec;
            if (label != null)
                return GetRepository(label.repSpec).GetLabel(label.name);

            ChangesetSpec changeset = objectSpec as ChangesetSpec;
            if (changeset != null)
                return GetRepository(changeset.repSpec).GetChangeset(changeset.csNumber);

            return null;
        }

        static Codice.CM.Server.RepositoryData GetRepository(RepositorySpec repSpec)
        {
            return Codice.CM.Server.RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
        }

        public ObjectInfo GetObjectInfoFromSpec(ObjectSpec objectSpec)
        {
            BaseRevSpec revSpec = objectSpec as BaseRevSpec;
            if (revSpec == null)
                return ((IObjectSpecResolver)this).GetObjectInfoFromSpec(objectSpec);

            RevisionInfo result = RepositoryServer.Get().GetRepository(
                revSpec.repSpec.Server, revSpec.repSpec.Name).FindRevision(revSpec.revisionId);
            return result == null ? null : RevisionInfoCloner.CloneRevision(result);
        }

        public IList<RevisionInfo> GetRevisionInfosFromSpec(RepositorySpec repSpec, List<BaseRevSpec> revSpecs)
        {
            List<RevisionInfo> result = new List<RevisionInfo>();
            foreach (BaseRevSpec revSpec in revSpecs)
                result.Add(revSpec.revisionId < 0 ? null : GetObjectInfoFromSpec(revSpec) as RevisionInfo);
            return result;
        }

        public SpecResolver()
        {
        }

        public SpecResolver(RepositoryInfo repInfo)
        {
        }
    }
}
