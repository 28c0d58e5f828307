/*
 * Flags describing how an element moved; they combine, so Renamed with ParentChanged is 5.
 */
using System;

namespace Codice.CM.SemanticMerge
{
    [Flags]
    public enum MovedType
    {
        None = 0,
        Renamed = 1,
        PositionChanged = 2,
        ParentChanged = 4
    }
}
