// Stand-in for IAttributeHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface IAttributeHandler
    {
        AttributeInfo GetAttributeInfoByName(RepId repId, string name);

        AttributeInfo CreateAttribute(RepId repId, AttributeInfo attributeInfo);

        IList GetAttributeRealizationForObjects(RepId repId, List<long> objIds);

        void DeleteAttributeFromObject(RepId repId, long objectId, long attributeId);

        IList GetValuesForAttribute(RepId repId, string attributeName);
    }
}
