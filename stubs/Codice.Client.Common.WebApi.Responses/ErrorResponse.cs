// Stand-in for ErrorResponse of the client core's web API (Codice.Client.Common.WebApi.Responses): the error an answer may carry.
namespace Codice.Client.Common.WebApi.Responses
{
    public class ErrorResponse
    {
        public ErrorFields Error;

        public class ErrorFields
        {
            public string ErrorCode;
            public string Message;
        }
    }
}
