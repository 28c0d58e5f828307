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
            throw new NotSupportedException("GenRevSpec is not stood in");
        }

        public AttributeSpec GenAttributeSpec(bool bIsServerSpec, string attrName, IUnityOrgResolver unityOrgResolver)
        {
            throw new NotSupportedException("GenAttributeSpec is not stood in");
        }

        public void ExceptIncorrectSpec(string attrName)
        {
            throw new NotSupportedException("ExceptIncorrectSpec is not stood in");
        }

        public string GetSpecFromObjectInfo(string server, ObjectInfo obj, WorkspaceInfo wkInfo, IUnityOrgResolver unityOrgResolver)
        {
            SecuredPathInfo securedPath = obj as SecuredPathInfo;
            if (securedPath != null)
                return string.Format("securedpath:{0}@{1}", securedPath.Path, server);

            return "repserver:" + server;
        }

        public SpecGenerator()
        {
        }

        public SpecGenerator(RepositoryInfo repInfo)
        {
        }
    }
}
