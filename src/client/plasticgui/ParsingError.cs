/*
 * A parser error message with its position, formatted as "(line,column): message" for the file
 * declaration.
 */
namespace Codice.CM.SemanticMerge
{
    public class ParsingError
    {
        public Location Location { get; private set; }
        public string Message { get; private set; }

        public ParsingError(Location location, string message)
        {
            Location = location;
            Message = message;
        }
    }
}
