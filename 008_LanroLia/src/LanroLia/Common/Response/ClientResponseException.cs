using System.Net;

namespace LanroLia.Common.Response
{
    /// <summary>
    /// A response with an unsuccessful status code, keeping the status and the content it came with.
    /// </summary>
    public class ClientResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; }

        public string Content { get; }

        public ClientResponseException(HttpStatusCode statusCode, string content, string message, Exception innerException)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            Content = content;
        }
    }
}
