// One short example per part: dotnet run --project examples -- <part> [arguments]
var part = args.FirstOrDefault() ?? string.Empty;
// Everything after the part name is passed on to that example unchanged.
var rest = args.Skip(1).ToArray();

// Matching is exact and case-sensitive; an empty or unknown part falls through to default.
switch (part)
{
    case "lanrolia": await Examples.LanroLiaExample.RunAsync(rest); break;
    case "hardware": await Examples.HardwareExample.RunAsync(rest); break;
    case "persist": await Examples.PersistExample.RunAsync(rest); break;
    case "models": await Examples.ModelsExample.RunAsync(rest); break;
    case "storage-service": await Examples.StorageServiceExample.RunAsync(rest); break;
    case "signin": await Examples.SignInExample.RunAsync(rest); break;
    case "spdk": await Examples.SpdkExample.RunAsync(rest); break;
    case "remote-node": await Examples.RemoteNodeExample.RunAsync(rest); break;
    default:
        Console.Error.WriteLine("usage: dotnet run --project examples -- <lanrolia|hardware|persist|models|storage-service|signin|spdk|remote-node> [arguments]");
        // Exit code 1 marks a usage error. An example that finishes leads to 0 below, while an
        // exception thrown by an example ends the program instead.
        return 1;
}
return 0;
