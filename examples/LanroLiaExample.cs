using System.Diagnostics;
using LanroLia.Utils;
using MiveRel.VSA;

namespace Examples
{
    /// <summary>J8.1 and J8.2: LanroLia.dll's file properties; waits for a debugger with --wait-debugger (Debug build).</summary>
    internal static class LanroLiaExample
    {
        public static Task RunAsync(string[] args)
        {
            DebugUtils.WaitDebuggerIfRequested(args);

            var info = FileVersionInfo.GetVersionInfo(typeof(Singleton<>).Assembly.Location);
            Console.WriteLine($"{info.FileDescription} | {info.ProductName} {info.ProductVersion} | file {info.FileVersion} | {info.CompanyName} | {info.LegalCopyright}");
            return Task.CompletedTask;
        }
    }
}
