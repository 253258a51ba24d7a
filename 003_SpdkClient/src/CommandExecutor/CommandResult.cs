namespace CommandExecutor;

/// <summary>
/// What a command gave back: its exit code, standard output and standard error.
/// </summary>
public class CommandResult
{
    public int ExitCode { get; set; }
    public string StdOut { get; set; } = string.Empty;
    public string StdError { get; set; } = string.Empty;
}
