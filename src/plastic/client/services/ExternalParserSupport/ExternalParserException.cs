/*
 * Exception raised for external parser and descriptor failures; only code in this assembly can
 * create it.
 */
using System;

namespace Codice.CM.SemanticMerge
{
    public class ExternalParserException : Exception
    {
        internal ExternalParserException(string message) : base(message) { }
    }
}
