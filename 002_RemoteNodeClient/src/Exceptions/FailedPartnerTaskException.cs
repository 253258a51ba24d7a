/*
 * Exception type that takes a message and an optional inner exception.
 */
namespace RemoteNodeClient.Exceptions;

public class FailedPartnerTaskException : Exception
{
    public FailedPartnerTaskException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
}
