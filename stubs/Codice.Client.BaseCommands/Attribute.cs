// Stand-in for Attribute of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class Attribute
    {
        public static void EditComment(RepositoryInfo repInfo, string attributeSpec, string newComment, IUnityOrgResolver unityOrgResolver)
        {
            throw new NotSupportedException("EditComment is not stood in");
        }

        public static void Rename(RepositoryInfo repInfo, long attId, string newName)
        {
            throw new NotSupportedException("Rename is not stood in");
        }

        public static void Delete(RepositoryInfo repInfo, long attId)
        {
            throw new NotSupportedException("Delete is not stood in");
        }
    }
}
