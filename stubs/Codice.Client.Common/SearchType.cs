// Stand-in for SearchType of the client core (Codice.Client.Common): whether a search looks at private items too.
namespace Codice.Client.Common
{
    public enum SearchType
    {
        ExcludePrivate,
        IncludePrivate
    }
}
