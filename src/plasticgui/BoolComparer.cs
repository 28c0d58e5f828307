/*
 * Orders boxed bools so that true sorts before false; any argument that is not a bool makes the
 * unboxing cast throw.
 */
using System.Collections;

namespace PlasticGui
{
    public class BoolComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            bool isXChecked = (bool)x;
            bool isYChecked = (bool)y;

            if (isXChecked == isYChecked)
                return 0;

            if (isXChecked && !isYChecked)
                return -1;

            return 1;
        }
    }
}
