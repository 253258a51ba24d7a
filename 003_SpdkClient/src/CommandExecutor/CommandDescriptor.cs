namespace CommandExecutor;

/// <summary>
/// A command and its arguments, as one shell command line takes them.
/// </summary>
public class CommandDescriptor
{
    public string Command { get; set; } = string.Empty;
    public IEnumerable<string> CommandArguments { get; set; } = Array.Empty<string>();
}
