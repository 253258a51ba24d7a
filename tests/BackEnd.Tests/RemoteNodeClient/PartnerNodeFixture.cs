using LanroLia.RemoteAgent.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PartnerNode;
using RemoteNodeClient;

namespace BackEnd.Tests.RemoteNodeClient
{
    /// <summary>
    /// One partner-node stand-in for the 002 tests, answering from a temporary folder.
    /// </summary>
    public sealed class PartnerNodeFixture : IAsyncLifetime
    {
        public const string Token = "token-of-the-caller";

        public string Folder { get; } = Directory.CreateTempSubdirectory("partner-node-").FullName;

        public PartnerNodeServer Server { get; private set; }

        public async Task InitializeAsync() => Server = await PartnerNodeServer.StartAsync(Folder, Token);

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            Directory.Delete(Folder, true);
        }

        /// <summary>Writes the stand-in's answer to METHOD /route (route may end in .CODE for a status).</summary>
        public void Answer(string method, string route, object answer)
        {
            var file = Path.Combine(Folder, method, route + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, answer as string ?? JsonConvert.SerializeObject(answer));
        }

        /// <summary>The requests the stand-in got whose path starts with the given one.</summary>
        public List<JObject> Requests(string path) => File.ReadAllLines(Path.Combine(Folder, "requests.log"))
            .Select(JObject.Parse).Where(r => ((string)r["path"]).StartsWith(path)).ToList();

        public RemoteHostClient Host(ITokenGenerator tokens = null) => new RemoteHostClient(tokens ?? new Tokens(Token), Server.Address);

        public PartnerNodeClient Client(string address = null)
        {
            var host = new RemoteHostClient(new Tokens(Token), address ?? Server.Address);
            return new PartnerNodeClient(host, new RemoteTaskTracker(host));
        }
    }

    /// <summary>Gives the tokens in turn, one more on each refresh.</summary>
    public sealed class Tokens(params string[] tokens) : ITokenGenerator
    {
        public int Refreshes { get; private set; }

        public string Token => tokens[Math.Min(Refreshes, tokens.Length - 1)];

        public void RefreshToken() => Refreshes++;
    }

    [CollectionDefinition("partner-node")]
    public class PartnerNodeCollection : ICollectionFixture<PartnerNodeFixture>
    {
    }
}
