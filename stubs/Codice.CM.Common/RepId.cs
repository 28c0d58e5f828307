// Stand-in for RepId of the client core (Codice.CM.Common): the id of a repository on its server.
namespace Codice.CM.Common
{
    public class RepId
    {
        public static readonly RepId Invalid = new RepId(-1);

        public readonly int Id;

        public RepId(int id)
        {
            Id = id;
        }

        public override bool Equals(object obj)
        {
            RepId other = obj as RepId;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
