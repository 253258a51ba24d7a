/*
 * Lets callers ask for the host name through an interface.
 */
namespace AccountProvider;

public interface IHostDataProvider
{
    string GetHostName();
}
