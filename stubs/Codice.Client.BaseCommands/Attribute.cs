// Stand-in for Attribute of the client core (Codice.Client.BaseCommands): edits attribute types in the in-process store.
using System;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands
{
    public static class Attribute
    {
        public static void EditComment(RepositoryInfo repInfo, string attributeSpec, string newComment, IUnityOrgResolver unityOrgResolver)
        {
            AttributeInfo attribute = GetRepository(repInfo).FindAttribute(attributeSpec);

            if (attribute == null)
                throw new InvalidOperationException(string.Format(
                    "The attribute {0} does not exist in the repository '{1}'.", attributeSpec, repInfo.Name));

            attribute.Comment = newComment;
        }

        public static void Rename(RepositoryInfo repInfo, long attId, string newName)
        {
            GetRepository(repInfo).RenameAttribute(attId, newName);
        }

        public static void Delete(RepositoryInfo repInfo, long attId)
        {
            GetRepository(repInfo).DeleteAttribute(attId);
        }

        static RepositoryData GetRepository(RepositoryInfo repInfo)
        {
            return RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id);
        }
    }
}
