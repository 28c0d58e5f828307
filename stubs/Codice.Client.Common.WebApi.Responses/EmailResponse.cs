// Stand-in for EmailResponse of the client core's web API (Codice.Client.Common.WebApi.Responses).
namespace Codice.Client.Common.WebApi.Responses
{
    public class EmailResponse : ErrorResponse
    {
    }
}
