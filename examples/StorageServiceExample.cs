/*
 * Walks one storage node through a disk's life with the SWX client. Fixed settings build the
 * client, and a 64 MiB disk is created in a fresh temp folder. Its target is found by alias and
 * the devices are listed. One initiator is denied on that target and the ACLs are read back.
 * Finally the storage is removed and the folder is deleted. disk.TargetAlias links the steps: it
 * finds the target twice and is what RemoveStorage is given.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using MiveRel.Service.Client.SWX;

namespace Examples
{
    /// <summary>J6.1, J6.3: a disk on one storage node (the swx stand-in, 127.0.0.1), its target and device, a deny ACL, removal.</summary>
    internal static class StorageServiceExample
    {
        /// <summary>
        /// The same Ip, Port, Login and Password also fill the storage node parameter below, so the
        /// client and the node it is given agree.
        /// </summary>
        private class Settings : IMiveRelClientSettings
        {
            public string Ip => "127.0.0.1";
            public int Port => 3261;
            public string Login => "admin";
            public string Password => "example";
            public ILogger Logger => NullLogger.Instance;
            public uint SendTimeoutInSec => 5;
            public uint ReceiveTimeoutInSec => 5;
            public uint LongRunningOperationTimeoutInSec => 30;
        }

        public static Task RunAsync(string[] args)
        {
            var settings = new Settings();
            IMiveRelServiceClient client = new MiveRelSWXClient(settings);
            // A new temp folder serves as both the disk's path and the node's Path. It is deleted
            // recursively at the end, but only if no call before that throws, since nothing
            // catches.
            var folder = Directory.CreateTempSubdirectory("storage-service-").FullName;
            var node = new MiverelStorageNodeParam { Ip = settings.Ip, Port = settings.Port, Login = settings.Login, Password = settings.Password, Path = folder };

            // 64L << 20 is 64 * 1,048,576 = 67,108,864 bytes (64 MiB). The long literal keeps the
            // shift in 64-bit.
            var disk = client.AddDiskDevice("disk1", folder, 64L << 20, new[] { node }, CacheMode.None, 0);
            Console.WriteLine($"Created disk {disk.DeviceName} ({disk.DeviceSize} B), target alias {disk.TargetAlias}");

            // Single throws when no target, or more than one, has the disk's alias.
            var target = client.GetTargets().Single(t => t.Alias == disk.TargetAlias);
            Console.WriteLine($"Target {target.Name} on {target.NodeIp}");
            foreach (var device in client.GetDevices())
            {
                Console.WriteLine($"Device {device.Name}: {device.DeviceType}, {device.Size} B, file {device.FilePath}");
            }

            client.AddDenyACL(target.Name, "iqn.1991-05.com.example:initiator1");
            // Targets are fetched again rather than reusing target, so the ACL listing comes from
            // a query made after AddDenyACL.
            foreach (var acl in client.GetTargets().Single(t => t.Alias == disk.TargetAlias).SessionAndACLs)
            {
                Console.WriteLine($"ACL {acl.Id}: {acl.Status} {acl.Initiator}");
            }

            Console.WriteLine($"Removed: {client.RemoveStorage(disk.TargetAlias, true)}; targets left: {client.GetTargets().Count()}");
            Directory.Delete(folder, true);
            // The work is synchronous, so a completed Task is returned to keep the same RunAsync
            // shape as the other examples.
            return Task.CompletedTask;
        }
    }
}
