/*
 * Runs a command line in bash and collects its exit code, standard output and standard error. The
 * synchronous method blocks on the asynchronous one and keeps only the standard output.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace LanroLia.Utils.Linux
{
    /// <summary>
    /// Runs a command line through /bin/bash -c.
    /// </summary>
    public static class BashToShellAdapter
    {
        public class BashCommandResult
        {
            public int ExitCode { get; set; }
            public string Result { get; set; } = string.Empty;
            public string Error { get; set; } = string.Empty;
        }

        public static string ExecuteBashCommandWithRedirectOutput(string command)
        {
            return ExecuteBashCommandAsync(command).GetAwaiter().GetResult().Result;
        }

        public static async Task<BashCommandResult> ExecuteBashCommandAsync(string command)
        {
            var startInfo = new ProcessStartInfo("/bin/bash")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            // ArgumentList passes the whole command to -c as one argument, so its spaces and
            // quotes need no extra escaping.
            startInfo.ArgumentList.Add("-c");
            startInfo.ArgumentList.Add(command);

            using var process = Process.Start(startInfo);
            // Both streams start draining before the wait for exit, so a process that fills one
            // pipe cannot block.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();

            return new BashCommandResult { ExitCode = process.ExitCode, Result = await output, Error = await error };
        }
    }
}
