// Stand-in for SEID of the client core (Codice.CM.Common): the security identity of a user or group.
namespace Codice.CM.Common
{
    public class SEID
    {
        public readonly string Data;

        public string Password;

        public SEID()
        {
        }

        public SEID(string data)
        {
            Data = data;
        }

        public SEID(string data, bool isGroup)
        {
            Data = data;
            IsGroup = isGroup;
        }

        public readonly bool IsGroup;

        public static implicit operator SEID(string data)
        {
            return data == null ? null : new SEID(data);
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


        public override string ToString()
        {
            return Data;
        }
    }
}
