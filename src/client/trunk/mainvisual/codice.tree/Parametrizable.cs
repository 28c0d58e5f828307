/*
 * Element exposing its parameter declarations as a list callers can change.
 */
using System.Collections.Generic;

namespace Codice.Tree
{
    public interface Parametrizable
    {
        List<ParameterDeclaration> Parameters { get; }
    }
}
