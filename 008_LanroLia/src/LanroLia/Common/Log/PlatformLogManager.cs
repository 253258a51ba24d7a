/*
 * Hands out the NLog logger registered under the name Default.
 */
using NLog;

namespace LanroLia.Common.Log
{
    public static class PlatformLogManager
    {
        public static ILogger GetDefaultLogger()
        {
            return LogManager.GetLogger("Default");
        }
    }
}
