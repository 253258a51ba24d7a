/*
 * Contract for removing sessions matched by a claim type and value.
 */
namespace LanroLia.Common.SignInManagement;

public interface ISessionTerminator
{
    void RemoveSessionsByClaim(string claimType, string claimValue);
}
