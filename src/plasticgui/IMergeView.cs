using Codice.CM.Common;

namespace PlasticGui
{
    public interface IMergeView
    {
        ObjectInfo GetObjectInfo();
    }
}
