using System.Collections.Generic;
using static swx.swapi;

namespace MiveRel.Service.Client.Common.Types
{
    public class MiverelStorageNode
    {
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// A node taking part in a disk: its place in the priority order, image folder, whether it is the
    /// witness, its own sync and heartbeat interfaces, and the channels between it and each other node.
    /// </summary>
    public class MiverelStorageNodeParam : MiverelStorageNode
    {
        public int Priority { get; set; }
        public string Path { get; set; }
        public bool Witness { get; set; }
        public string TargetName { get; set; }
        public List<MiverelInterface> SyncInterfaces { get; set; } = new List<MiverelInterface>();
        public List<MiverelPartnerConnection> ConnectionsToPartners { get; set; } = new List<MiverelPartnerConnection>();
        public List<MiverelPartnerConnection> ConnectionsFromPartners { get; set; } = new List<MiverelPartnerConnection>();
    }

    /// <summary>
    /// The channels to one node (by its IP) over the given sync and heartbeat interfaces.
    /// </summary>
    public class MiverelPartnerConnection
    {
        public string Ip { get; set; }
        public List<MiverelInterface> Interfaces { get; set; } = new List<MiverelInterface>();
    }

    public class MiverelHaPartner
    {
        public string Target { get; set; }
        public int Priority { get; set; }
        public HaNodeType HaNodeType { get; set; }
        public int SyncStatus { get; set; }
        public int SyncPercent { get; set; }
        public List<MiverelInterface> SyncInterfaces { get; set; }
        public List<MiverelInterface> HeartbeatInterfaces { get; set; }
    }

    public class MiverelStoragePool
    {
        public string HostName { get; set; }
        public string StoragePoolPath { get; set; }
        public decimal Size { get; set; }
        public decimal SizeRemaining { get; set; }
        public long DefaultDiskSize { get; set; }
        public long DefaultDiskSizeRemaining { get; set; }
    }

    public class NodeSpaceInfo
    {
        public decimal AvailableCacheSizeMb0 { get; set; }
        public MiverelStoragePool StoragePool { get; set; }
    }

    public class ActiveSyncInterface
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string MacAddress { get; set; }
        public string SubnetMask { get; set; }
    }

    public class IpAliaseInfo
    {
        public string IpAddress { get; set; }
    }
}
