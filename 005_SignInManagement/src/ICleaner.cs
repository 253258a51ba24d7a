/*
 * Contract for a single synchronous cleaning step.
 */
namespace SignInManagement;

public interface ICleaner
{
    void Clean();
}
