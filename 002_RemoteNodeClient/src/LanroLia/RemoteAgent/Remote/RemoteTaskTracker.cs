/*
 * Runs a partner node command through the shared RemoteHostClient and waits for the task it
 * starts. Each public method picks only the HTTP verb and hands ExecuteTaskAsync a delegate that
 * sends the request. Failures surface as distinct exceptions: a refused command, a badly ended
 * task, a timeout, or an unreachable node.
 */
using System.Net.Sockets;
using LanroLia.Common.Log;
using LanroLia.Common.Response;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.RemoteAgent.Shared.Interfaces;
using NLog;
using RemoteNodeClient;
using RemoteNodeClient.Exceptions;
using VSA.InterfaceProvider.Rest.Api.Models.Task;
using Task = System.Threading.Tasks.Task;

namespace LanroLia.RemoteAgent.Remote;

/// <summary>
/// Sends a task command to a remote node, reads the started task's id from the answer, then polls
/// /api/v1/tasks/{id} until the task ends (RanToCompletion, Canceled or Faulted) or the timeout,
/// counted from the sending, runs out.
/// </summary>
public class RemoteTaskTracker : IRemoteTaskTracker
{
    private const int _pollIntervalMs = 400;
    /// <summary>
    /// Timeout for each single status request, separate from the overall timeoutMs the caller
    /// gives.
    /// </summary>
    private const int _taskRequestTimeoutMs = 7_000;

    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
    private readonly RemoteHostClient _remoteHostClient;

    public RemoteTaskTracker(RemoteHostClient remoteHostClient)
    {
        _remoteHostClient = remoteHostClient;
    }

    public Task<TaskPlainModel> ExecutePostTaskAsync(string endpoint, object data, int timeoutMs = IRemoteTaskTracker.DefaultTimeoutMs)
    {
        return ExecuteTaskAsync(endpoint, timeoutMs,
            () => _remoteHostClient.ExecutePostCommandAsync<AsyncOperationResult>(endpoint, data, timeoutMs));
    }

    public Task<TaskPlainModel> ExecutePostTaskAsync(string endpoint, int timeoutMs)
    {
        return ExecutePostTaskAsync(endpoint, null, timeoutMs);
    }

    /// <summary>
    /// RemoteHostClient's PUT and DELETE calls are synchronous, so they run inside Task.Run to fit
    /// the async delegate that ExecuteTaskAsync expects.
    /// </summary>
    public Task<TaskPlainModel> ExecutePutTask(string endpoint, object data, int timeoutMs = IRemoteTaskTracker.DefaultTimeoutMs)
    {
        return ExecuteTaskAsync(endpoint, timeoutMs,
            () => Task.Run(() => _remoteHostClient.ExecutePutCommand<AsyncOperationResult>(endpoint, data, timeoutMs)));
    }

    public Task<TaskPlainModel> ExecuteDeleteTask(string endpoint, object data, int timeoutMs = IRemoteTaskTracker.DefaultTimeoutMs)
    {
        return ExecuteTaskAsync(endpoint, timeoutMs,
            () => Task.Run(() => _remoteHostClient.ExecuteDeleteCommand<AsyncOperationResult>(endpoint, data, timeoutMs)));
    }

    private async Task<TaskPlainModel> ExecuteTaskAsync(string endpoint, int timeoutMs, Func<Task<AsyncOperationResult>> sendCommand)
    {
        // The deadline starts before sending, so send time counts. Example: timeoutMs 1000 and the
        // send takes 800 ms. The first poll, near 850 ms, says running, and the delay ends near
        // 1250 ms. The next poll still says running, and the deadline check throws
        // TimeoutException.
        var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        try
        {
            AsyncOperationResult operation;
            try
            {
                operation = await sendCommand().ConfigureAwait(false);
            }
            catch (ClientResponseException ex)
            {
                // Only a refused send becomes FailedPartnerCommandException; a
                // ClientResponseException from a status poll passes out as it is.
                throw new FailedPartnerCommandException($"The command '{endpoint}' failed on the partner node '{_remoteHostClient.Ip}'. Status code: {ex.StatusCode}", ex);
            }

            // A null answer and a null TaskId both end here, since there is no task to poll.
            var taskId = operation?.TaskId
                ?? throw new FailedPartnerCommandException($"The command '{endpoint}' started no task on the partner node '{_remoteHostClient.Ip}'.");
            _logger.Info($"Waiting for the task '{taskId}' of the command '{endpoint}'.");

            while (true)
            {
                var task = await _remoteHostClient.ExecuteGetCommandAsync<TaskPlainModel>($"/api/v1/tasks/{taskId}", _taskRequestTimeoutMs).ConfigureAwait(false);
                if (IsStatus(task, "RanToCompletion"))
                {
                    return task;
                }
                if (IsStatus(task, "Canceled") || IsStatus(task, "Faulted"))
                {
                    throw new FailedPartnerTaskException($"The task '{taskId}' of the command '{endpoint}' ended {task.Status}. Status code: {task.StatusCode}");
                }
                // Status is read before the deadline is checked, so a task found finished on the
                // last poll still returns.
                if (DateTime.UtcNow >= deadline)
                {
                    throw new TimeoutException($"The task '{taskId}' of the command '{endpoint}' did not end within {timeoutMs} ms.");
                }
                await Task.Delay(_pollIntervalMs).ConfigureAwait(false);
            }
        }
        catch (Exception ex) when (ex is SocketException or HttpRequestException)
        {
            // Socket and HTTP errors from the send or any poll become PartnerConnectionException
            // carrying the node's IP; the other exceptions above pass through unchanged.
            throw new PartnerConnectionException(_remoteHostClient.Ip, $"The partner node '{_remoteHostClient.Ip}' can't be reached.", ex);
        }
    }

    private static bool IsStatus(TaskPlainModel task, string status)
    {
        // Case-insensitive match; a null task or status counts as no match, so polling goes on
        // until the deadline.
        return task?.Status?.Equals(status, StringComparison.InvariantCultureIgnoreCase) == true;
    }
}
