/*
 * Shorthand checks that compare a PlasticFlavor value against its Plastic and Gluon members.
 */
namespace PlasticGui
{
    public static class PlasticFlavorExtensions
    {
        public static bool IsPlastic(this PlasticFlavor flavor)
        {
            return flavor == PlasticFlavor.Plastic;
        }
        public static bool IsGluon(this PlasticFlavor flavor)
        {
            return flavor == PlasticFlavor.Gluon;
        }
    }
}
