/*
 * Gives the role name to assign to an authenticated user.
 */
using LanroLia.Common.SignInManagement.Dto;

namespace LanroLia.Core.Common.Authorization;

public interface IAuthorization
{
    string GetUserRole(UserContext user);
}
