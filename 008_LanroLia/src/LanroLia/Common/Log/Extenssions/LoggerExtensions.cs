using System.Runtime.CompilerServices;
using NLog;

namespace LanroLia.Common.Log.Extenssions
{
    /// <summary>
    /// Debug lines that mark where a method's work starts and ends, with the calling method's name.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void DebugMethodStarted(this ILogger logger, string message, [CallerMemberName] string methodName = "")
        {
            logger.Debug($"[{methodName}] started. {message}");
        }

        public static void DebugMethodFinished(this ILogger logger, string message, [CallerMemberName] string methodName = "")
        {
            logger.Debug($"[{methodName}] finished. {message}");
        }
    }
}
