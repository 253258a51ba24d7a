namespace CommandExecutor;

/// <summary>
/// Runs a command and hands back its exit code and output.
/// </summary>
public interface ICommandExecutor
{
    Task<CommandResult> ExecuteAsync(CommandDescriptor commandDescriptor);
}
