/*
 * Reads how often auth data is cleaned from the Auth section of the configuration, once at
 * construction. If the value is missing or is not an integer, it falls back to one day (1440
 * minutes).
 */
using Microsoft.Extensions.Configuration;

namespace SignInManagement;

internal class AuthCleaningConfigProvider
{
    private readonly IConfigurationRoot _config;

    const int DefaultCleanIntervalMinutes = 60 * 24;

    public TimeSpan CleanUnusedSessionsInterval { get; set; }

    public AuthCleaningConfigProvider(IConfigurationRoot config)
    {
        _config = config;
        ReadConfig();
    }

    private void ReadConfig()
    {
        // The null-conditional chain turns a null config or a missing section into a null string.
        // TryParse rejects null, so the default applies; zero and negative integers parse and are
        // kept.
        if (
            int.TryParse(
                _config?.GetSection("Auth")?.GetSection("CleaningUnusedSessionsIntervalInMinutes")?.Value,
                out int min
            )
        )
        {
            CleanUnusedSessionsInterval = TimeSpan.FromMinutes(min);
        }
        else
        {
            CleanUnusedSessionsInterval = TimeSpan.FromMinutes(DefaultCleanIntervalMinutes);
        }
    }
}
