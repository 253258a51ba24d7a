/*
 * Exception that keeps the partner IP string alongside its message and its required inner
 * exception.
 */
namespace RemoteNodeClient.Exceptions;

public class PartnerConnectionException : Exception
{
    public string PartnerIp { get; }

    public PartnerConnectionException(string partnerIp, string message, Exception innerException) : base(message,
        innerException)
    {
        PartnerIp = partnerIp;
    }
}
