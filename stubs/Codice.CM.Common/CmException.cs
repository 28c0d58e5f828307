// Stand-in for CmException of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class CmException : System.Exception
    {
        public CmException(string key)
            : this(key, new object[0])
        {
        }

        public CmException(string key, object arg)
            : this(key, new object[] { arg })
        {
        }

        public CmException(string key, object[] args)
            : base(string.Format("{0}: {1}", key, string.Join(", ", args)))
        {
            KeyMessage = key;
        }

        public readonly string KeyMessage;
    }
}
