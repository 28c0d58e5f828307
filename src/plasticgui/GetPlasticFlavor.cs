/*
 * Picks the flavor from the process name: a name containing "gluon", matched case-sensitively,
 * gives Gluon, and any other name gives Plastic.
 */
using System;
using System.Diagnostics;

namespace PlasticGui
{
    public static class GetPlasticFlavor
    {
        public static PlasticFlavor FromProcess(Process process)
        {
            if (process.ProcessName.Contains(PlasticFlavor.Gluon.ToString().ToLower()))
            {
                return PlasticFlavor.Gluon;
            }
            return PlasticFlavor.Plastic;
        }
    }
}
