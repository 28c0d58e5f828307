/*
 * Contract whose parameterless GetParsingStats returns a ParserStats value.
 */
namespace Codice.CM.SemanticMerge
{
    public interface IParserStats
    {
        ParserStats GetParsingStats();
    }
}
