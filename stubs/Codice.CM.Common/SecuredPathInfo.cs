// Stand-in for SecuredPathInfo of the client core (Codice.CM.Common): a path of a repository with its own ACL,
// for some branches (none: all) and an optional tag.
namespace Codice.CM.Common
{
    public class SecuredPathInfo : ObjectInRepInfo
    {
        public string Path;
        public string Tag;
        public long[] BrIds;
        public string Comment;
        public long FIdAcl;
        public System.Guid GUID;
        public System.DateTime UtcTimeStamp;
    }
}
