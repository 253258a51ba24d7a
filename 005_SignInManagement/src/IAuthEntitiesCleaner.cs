/*
 * Cleaning contract with a direct clean and an asynchronous, conditional clean.
 */
namespace SignInManagement;

public interface IAuthEntitiesCleaner
{
    void Clean();

    Task CleanIfNeedAsync();
}
