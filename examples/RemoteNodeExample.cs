/*
 * Connects to a partner node with the host and token given on the command line and lists that
 * node's storage pools. It then asks the node to create a mirror pool on two disks and prints the
 * state of the returned task.
 */
using LanroLia.RemoteAgent.Remote;
using RemoteNodeClient;
using VSA.InterfaceProvider.Rest.Api.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

namespace Examples
{
    /// <summary>J2.2, J2.3: a partner node's pools, then a pool created through the task tracker.</summary>
    internal static class RemoteNodeExample
    {
        public static async Task RunAsync(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: remote-node <host:port> <token> [node id]");
                return;
            }
            // Without a third argument, the node id defaults to node-1.
            var nodeId = args.Length > 2 ? args[2] : "node-1";
            var host = new RemoteHostClient(new GivenToken(args[1]), args[0]);
            var client = new PartnerNodeClient(host, new RemoteTaskTracker(host));

            foreach (var pool in await client.GetStoragePoolsAsync(nodeId))
            {
                Console.WriteLine($"Pool {pool.PoolName} ({pool.Id}) on {pool.NodeName}: {pool.State}, {pool.PoolType}, {pool.FreeSpace} of {pool.UsableCapacity} B free");
            }

            // DisksId and Pools are filled by collection initializers, which add to the lists the
            // models already hold rather than replacing them.
            var creation = new CreationPoolParamsModel { NodeId = nodeId, PoolType = PoolType.Mirror, DisksId = { "disk-3", "disk-4" } };
            // CreatePool returns a task record rather than the pool; its status and progress are
            // printed as they stand when the call returns.
            var task = client.CreatePool(new CreationPoolsParamsModel { Pools = { creation } });
            Console.WriteLine($"Create pool: task {task.Id} {task.Status}, {task.Progress}%, status code {task.StatusCode}");
        }

        /// <summary>The token given on the command line; a refresh can't get another.</summary>
        private sealed class GivenToken(string token) : ITokenGenerator
        {
            public string Token => token;

            public void RefreshToken()
            {
            }
        }
    }
}
