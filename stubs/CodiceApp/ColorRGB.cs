// Stand-in for ColorRGB of the product's application library (CodiceApp): a colour with components from 0 to 1.
namespace CodiceApp
{
    public class ColorRGB
    {
        public readonly float R;
        public readonly float G;
        public readonly float B;
        public readonly float A;

        public ColorRGB(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }
}
