using VSA.InterfaceProvider.Rest.Api.Models.Task;

namespace LanroLia.RemoteAgent.Shared.Interfaces;

/// <summary>
/// Runs a remote node's task command and waits for the task it starts to end.
/// </summary>
public interface IRemoteTaskTracker
{
    const int DefaultTimeoutMs = 300_000;

    Task<TaskPlainModel> ExecutePostTaskAsync(string endpoint, object data, int timeoutMs = DefaultTimeoutMs);

    Task<TaskPlainModel> ExecutePostTaskAsync(string endpoint, int timeoutMs);

    Task<TaskPlainModel> ExecutePutTask(string endpoint, object data, int timeoutMs = DefaultTimeoutMs);

    Task<TaskPlainModel> ExecuteDeleteTask(string endpoint, object data, int timeoutMs = DefaultTimeoutMs);
}
