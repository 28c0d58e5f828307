// Stand-in for the repository server's attribute handler (Codice.CM.Server): answers from the in-process store.
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class AttributeHandler : IAttributeHandler
    {
        public AttributeHandler(string server)
        {
            mServer = server;
        }

        public AttributeInfo GetAttributeInfoByName(RepId repId, string name)
        {
            return GetRepository(repId).FindAttribute(name);
        }

        public AttributeInfo CreateAttribute(RepId repId, AttributeInfo attributeInfo)
        {
            RepositoryServer server = RepositoryServer.Get();
            return GetRepository(repId).CreateAttribute(
                attributeInfo.Name, attributeInfo.Comment, server.GetUserName(server.GetCurrentUser()));
        }

        public IList GetAttributeRealizationForObjects(RepId repId, List<long> objIds)
        {
            return GetRepository(repId).GetAttributeValues(objIds);
        }

        public void DeleteAttributeFromObject(RepId repId, long objectId, long attributeId)
        {
            GetRepository(repId).DeleteAttributeValue(objectId, attributeId);
        }

        public IList GetValuesForAttribute(RepId repId, string attributeName)
        {
            return GetRepository(repId).GetValuesOfAttribute(attributeName);
        }

        RepositoryData GetRepository(RepId repId)
        {
            return RepositoryServer.Get().GetRepository(mServer, repId);
        }

        readonly string mServer;
    }
}
