// Stand-in for ColorGradient of the product's diff drawing library (Codice.CM.Client.Differences.Graphic): evenly
// spaced colours from one colour to another.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public static class ColorGradient
    {
        public static List<ArgbColor> GetGradients(ArgbColor start, ArgbColor end, int steps)
        {
            List<ArgbColor> result = new List<ArgbColor>();
            for (int i = 0; i < steps; i++)
            {
                double t = steps == 1 ? 0 : (double)i / (steps - 1);
                result.Add(new ArgbColor(
                    Step(start.A, end.A, t), Step(start.R, end.R, t), Step(start.G, end.G, t), Step(start.B, end.B, t)));
            }
            return result;
        }

        static int Step(byte from, byte to, double t)
        {
            return (int)System.Math.Round(from + (to - from) * t);
        }
    }
}
