/*
 * Flag set of indent, empty-line and format differences to ignore.
 */
using System;

namespace Codice.CM.SemanticMerge
{
    [Flags]
    public enum CompareOptions
    {
        None = 0,
        IgnoreIndent = 1,
        IgnoreEmptyLines = 2,
        IgnoreFormat = 4
    }
}
