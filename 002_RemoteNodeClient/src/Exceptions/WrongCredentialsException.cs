/*
 * Exception whose fixed message says the remote host refused the credentials.
 */
namespace RemoteNodeClient.Exceptions;

public class WrongCredentialsException : Exception
{
    public WrongCredentialsException() : base("The remote host refused the credentials.")
    {
    }
}
