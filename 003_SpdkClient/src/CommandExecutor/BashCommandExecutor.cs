using LanroLia.Utils;
using LanroLia.Utils.Linux;

namespace CommandExecutor;

/// <summary>
/// Runs the command followed by its arguments as one command line through /bin/bash -c, so the
/// arguments are split and unquoted the way the shell does it.
/// </summary>
public class BashCommandExecutor : ICommandExecutor
{
    public async Task<CommandResult> ExecuteAsync(CommandDescriptor commandDescriptor)
    {
        var commandLine = StringUtil.JoinFilter(" ", commandDescriptor.CommandArguments.Prepend(commandDescriptor.Command));
        var result = await BashToShellAdapter.ExecuteBashCommandAsync(commandLine);

        return new CommandResult { ExitCode = result.ExitCode, StdOut = result.Result, StdError = result.Error };
    }
}
