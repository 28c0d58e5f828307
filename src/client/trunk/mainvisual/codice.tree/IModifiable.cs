/*
 * Element exposing its modifiers as a list that callers can change.
 */
using System.Collections.Generic;

namespace Codice.Tree
{
    public interface IModifiable
    {
        List<string> Modifiers { get; }
    }
}
