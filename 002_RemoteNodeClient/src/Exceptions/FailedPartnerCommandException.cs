/*
 * Exception type that carries a message and an optional inner exception, which defaults to null.
 */
namespace RemoteNodeClient.Exceptions;

public class FailedPartnerCommandException : Exception
{
    public FailedPartnerCommandException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
}
