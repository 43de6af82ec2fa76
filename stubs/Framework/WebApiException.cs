// Stand-in for the maker's framework exception (Elmevex.Apps.Framework.Core), which can't be had here:
// the error a web API call ends with when the server does not answer with a success code.
using System.Net;

namespace Elmevex.Apps.Framework.Core.Exceptions;

public class WebApiException : Exception
{
    public WebApiException(HttpStatusCode statusCode, string message) : base(message)
    {
        StatusCode = statusCode;
    }

    public HttpStatusCode StatusCode { get; }
}
