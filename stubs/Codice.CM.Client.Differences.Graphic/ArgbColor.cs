// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): a colour with alpha.
namespace Codice.CM.Client.Differences.Graphic
{
    /// <summary>
    /// Arguments are cast to byte, so 256 becomes 0 and -1 becomes 255.
    /// </summary>
    public class ArgbColor
    {
        public readonly byte A;
        public readonly byte R;
        public readonly byte G;
        public readonly byte B;

        public ArgbColor(int a, int r, int g, int b)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public override bool Equals(object obj)
        {
            ArgbColor other = obj as ArgbColor;
            return other != null && other.A == A && other.R == R && other.G == G && other.B == B;
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }
}
