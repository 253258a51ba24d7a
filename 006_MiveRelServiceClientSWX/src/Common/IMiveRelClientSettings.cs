using Microsoft.Extensions.Logging;

namespace MiveRel.Service.Client.Common
{
    /// <summary>
    /// Where and how the client reaches a storage node; handed in by the caller.
    /// </summary>
    public interface IMiveRelClientSettings
    {
        string Ip { get; }
        int Port { get; }
        string Login { get; }
        string Password { get; }
        ILogger Logger { get; }
        uint SendTimeoutInSec { get; }
        uint ReceiveTimeoutInSec { get; }
        uint LongRunningOperationTimeoutInSec { get; }
    }
}
