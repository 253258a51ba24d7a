/*
 * Builds a sign-in manager from three local helpers. The authenticator accepts only the name and
 * password given on the command line, the authorization gives every user the Administrator role,
 * and the host provider returns this machine's name. Before the successful login the example tries
 * a wrong password, and after it the example reads the user back from the access token.
 * ValidatesAsync checks a token against the manager's own validation parameters.
 */
using AccountProvider;
using Authentication;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using LanroLia.Core.Common.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using SignInManagement;

namespace Examples
{
    /// <summary>
    /// J5.1–J5.4: logs in as the user given on the command line, renews the tokens, logs out, and shows
    /// that the old access token no longer validates. The database is AuthStorage.db beside the example.
    /// </summary>
    internal static class SignInExample
    {
        public static async Task RunAsync(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: dotnet run --project examples -- signin <user> <password>");
                return;
            }

            var authenticator = new PasswordAuthenticator(args[0], args[1]);
            // The configuration has no sources, so the factory receives no settings from files or
            // the environment.
            var config = new ConfigurationBuilder().Build();
            var manager = new SignInManagerFactory(authenticator, new FixedRoleAuthorization(), new ThisHost(), config).Create();

            // Appending x always makes the password differ, so PasswordAuthenticator returns a
            // context with only ErrorMessage set.
            var refused = manager.Login(new LoginParams { Username = args[0], Password = args[1] + "x" });
            Console.WriteLine($"Login with a wrong password: {refused.AuthenticationContext.ErrorMessage}");

            var signIn = manager.Login(new LoginParams { Username = args[0], Password = args[1], OriginSystem = "example" });
            var user = manager.GetUserByToken(signIn.AccessToken.Value);
            Console.WriteLine($"Logged in: user {user.User.Name}, role {user.Role}, host {user.HostName}, session {user.SessionUid}");
            Console.WriteLine($"Access token validates: {await ValidatesAsync(manager, signIn.AccessToken.Value)}");

            var renewed = manager.RenewJwt(signIn.RefreshToken.Value);
            Console.WriteLine($"Renewed: new access token for {manager.GetUserByToken(renewed.AccessToken.Value).User.Name}");

            // Logout gets the renewed token while the check below uses the first one, so the
            // result shows whether logging out also invalidates tokens issued before the renewal.
            manager.Logout(renewed.AccessToken.Value);
            Console.WriteLine($"Logged out; old access token validates: {await ValidatesAsync(manager, signIn.AccessToken.Value)}");
        }

        private static async Task<bool> ValidatesAsync(ISignInManager manager, string token)
        {
            // Validation uses the manager's own TokenValidationParameters, so this check accepts
            // exactly what the manager would.
            var result = await new JsonWebTokenHandler().ValidateTokenAsync(token, manager.TokenValidator.TokenValidationParameters);
            return result.IsValid;
        }

        private class PasswordAuthenticator : IAuthenticate
        {
            private readonly string _username;
            private readonly string _password;

            public PasswordAuthenticator(string username, string password)
            {
                _username = username;
                _password = password;
            }

            public AuthenticationContext Authenticate(LoginParams loginParams)
            {
                // The name and the password must both match exactly, by case-sensitive ordinal
                // comparison; any other input gives a failed context carrying only an error
                // message.
                if (loginParams.Username != _username || loginParams.Password != _password)
                    return new AuthenticationContext { ErrorMessage = "Wrong user name or password." };

                return new AuthenticationContext
                {
                    Successfully = true,
                    UserContext = new UserContext { Id = _username, Name = _username, OriginSystem = loginParams.OriginSystem }
                };
            }
        }

        private class FixedRoleAuthorization : IAuthorization
        {
            public string GetUserRole(UserContext user) => "Administrator";
        }

        private class ThisHost : IHostDataProvider
        {
            public string GetHostName() => Environment.MachineName;
        }
    }
}
