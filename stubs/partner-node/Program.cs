// Stand-in, not the real server: see PartnerNodeServer.cs.
// Usage: dotnet run --project stubs/partner-node -- <answers folder> <bearer token> [port]
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/partner-node -- <answers folder> <bearer token> [port]");
    return 1;
}

var port = args.Length > 2 ? int.Parse(args[2]) : 0;
await using var server = await PartnerNode.PartnerNodeServer.StartAsync(args[0], args[1], port);
Console.WriteLine($"Partner node stand-in listening on {server.Address} (Ctrl+C stops it)");
await server.WaitForShutdownAsync();
return 0;
