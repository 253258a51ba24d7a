// The client's names for the storage service's own HA node and failover types.
global using MiverelHaNodeType = swx.swapi.HaNodeType;
global using MiverelFailoverType = swx.swapi.HaFailoverType;

namespace MiveRel.Service.Client.Common.Types
{
    public enum CacheMode { None, WriteBack, WriteThrough }

    public enum BlockSize { _512, _4096 }

    public enum SyncInterfaceType { Synchronization, Heartbeat }

    /// <summary>
    /// An HA device's share of synchronization traffic: low under 50 %, normal at 50 %, high above.
    /// </summary>
    public enum MiverelSyncPriority { none, negligible, low, normal, high }

    public enum MiverelHaSyncType { None, Full, FFU, MarkSynchronized, PrimaryTakeover, ReverseFullAll, ReverseFullEmpty }

    public enum MiverelAuthTypeChap { Denied, Unidirectional, Bidirectional }

    public enum SessionProtocol { iSCSI }

    public enum SessionStatus { Allowed, Denied }

    public enum SessionAndACLType { Session, ACL }

    /// <summary>
    /// The licence type number that the storage service reports.
    /// </summary>
    public enum LicenseTypeEnum { None }
}
