// Stand-in for SEID of the client core (Codice.CM.Common): the security identity of a user or group.
namespace Codice.CM.Common
{
    public class SEID
    {
        public readonly string Data;

        public SEID(string data)
        {
            Data = data;
        }

        public override bool Equals(object obj)
        {
            SEID other = obj as SEID;
            return other != null && other.Data == Data;
        }

        public override int GetHashCode()
        {
            return Data == null ? 0 : Data.GetHashCode();
        }

        public static implicit operator SEID(string data)
        {
            return new SEID(data);
        }

        public override string ToString()
        {
            return Data;
        }
    }
}
