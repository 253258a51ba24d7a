/*
 * Runs the session cleaner and then the refresh-token cleaner in two ways: a background loop
 * started by StartAutoCleaner that repeats every interval until disposal, or on demand through
 * CleanIfNeedAsync once the last clean is older than the interval. A one-slot semaphore keeps the
 * loop and CleanIfNeedAsync from cleaning at the same time. _lastUpdate records when the last full
 * clean finished. DisposeAsync cancels the loop and waits for it before disposing the token
 * source.
 */
using LanroLia.Common.Log;

namespace SignInManagement;

using NLog;

public class AuthEntitiesCleaner : IAsyncDisposable, IAuthEntitiesCleaner
{
    private Task? _cleanerTask;
    private CancellationTokenSource _cts;
    private bool _isDisposing;
    private readonly SemaphoreSlim _cleaningSemaphore = new(1);
    private readonly ICleaner _sessionsCleaner;
    private readonly ICleaner _refreshTokenCleaner;
    private readonly TimeSpan _cleanInterval;
    /// <summary>
    /// Starts at the default DateTimeOffset, so the first CleanIfNeedAsync cleans unless Clean has
    /// already run.
    /// </summary>
    private DateTimeOffset _lastUpdate;
    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    public AuthEntitiesCleaner(
        ICleaner sessionsCleaner,
        ICleaner refreshTokenCleaner,
        TimeSpan cleanInterval
    )
    {
        _sessionsCleaner = sessionsCleaner;
        _refreshTokenCleaner = refreshTokenCleaner;
        _cleanInterval = cleanInterval;
        _cts = new();
    }

    public void StartAutoCleaner()
    {
        _cleanerTask = AutoCleanerAsync(_cts.Token);
    }

    public void Clean()
    {
        _sessionsCleaner.Clean();
        _refreshTokenCleaner.Clean();
        // Set only after both cleaners return. If either throws, the old timestamp stays and the
        // next CleanIfNeedAsync tries again.
        _lastUpdate = DateTimeOffset.Now;
    }

    public async Task CleanIfNeedAsync()
    {
        await _cleaningSemaphore.WaitAsync();
        try
        {
            // Example: with a 1440-minute interval and a last clean 25 hours ago, the difference
            // exceeds the interval and a clean runs; 23 hours ago would skip it.
            if (DateTimeOffset.Now - _lastUpdate > _cleanInterval)
            {
                _logger.Info($"Clean authentication data. [LastClean: {_lastUpdate}]");
                await Task.Run(Clean);
            }
        }
        finally
        {
            _cleaningSemaphore.Release();
        }
    }

    private async Task AutoCleanerAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                await _cleaningSemaphore.WaitAsync(token).ConfigureAwait(false);
                try
                {
                    Clean();
                }
                finally
                {
                    _cleaningSemaphore.Release();
                }
                // The delay runs after the semaphore is released, so on-demand cleans can run
                // between loop passes; cancelling the token ends the wait.
                await Task.Delay(_cleanInterval, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (Exception e)
            {
                // Other errors are logged and the loop continues; because a throwing Clean skips
                // the delay, the next pass starts at once.
                _logger.Error(e);
            }
        }
    }
    public async ValueTask DisposeAsync()
    {
        // _isDisposing stops the token source being cancelled twice; later calls still await the
        // task if it is set.
        if (!_isDisposing)
        {
            _cts.Cancel();
            _isDisposing = true;
        }

        if (_cleanerTask is not null)
        {
            await _cleanerTask;
        }

        // After the loop has ended, the token source and the task are disposed and the task is
        // cleared, so a second DisposeAsync finds nothing to await.
        if (_cleanerTask is not null)
        {
            _cts.Dispose();
            _cleanerTask.Dispose();
            _cleanerTask = null;
        }
    }
}
