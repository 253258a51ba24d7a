/*
 * Converts device and target objects from the swx API into the client's MiverelDevice and
 * MiverelTarget models. GetMiverelDevice maps image and HA devices, and GetMiverelTarget is meant
 * to receive a list already built by it. GetMiverelTarget finds the target's device in that list,
 * adds grouped iSCSI sessions and matching ACL records, and for HA devices builds one partner
 * target per HA partner reported by the server. Each partner target links back to copies of the
 * local target and of the other partners, with their own partner lists emptied so the links go
 * only one level deep.
 */
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using swx;
using static swx.swapi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveRel.Service.Client.SWX
{
    internal static class MiverelConvertHelper
    {
        /// <summary>
        /// Returns null for any device that is neither an ImgDevice nor an HaDevice, so callers
        /// must handle a missing result.
        /// </summary>
        public static MiverelDevice GetMiverelDevice(Device swxDevice, string ip)
        {
            MiverelDevice miverelDevice = null;

            if (swxDevice is ImgDevice imageDevice)
            {
                // A plain image device has no replication, so it gets fixed values: replication
                // factor 1, sync status 1, estimated time "0" and no HA node type, priority or
                // failover.
                miverelDevice = new MiverelDevice
                {
                    CacheMode = imageDevice.cacheMode.ToString(),
                    CacheSize = imageDevice.cacheSize,
                    DeviceId = imageDevice.id,
                    DeviceType = imageDevice.type.ToString(),
                    FilePath = imageDevice.file,
                    ReplicationFactor = 1,
                    Name = imageDevice.name,
                    DeviceLUN = imageDevice.scsiLun.ToString(),
                    EstimatedTime = "0",
                    SectorSize = (int)imageDevice.logicalSector,

                    Size = ValueConvertor.ConvertFrom32BitTo64(imageDevice.sizeHigh, imageDevice.sizeLow),
                    State = (int)imageDevice.state,
                    SerialId = imageDevice.serialId,
                    OwnerStorageIp = ip,
                    WaitAutosynch = 0,
                    SyncStatus = 1,
                    HaNodeType = MiverelHaNodeType.none,
                    IsHaDevice = false,
                    Storage = imageDevice.storage,
                    MaintenanceMode = false,
                    SyncPriority = MiverelSyncPriority.none,
                    FailoverType = MiverelFailoverType.none
                };
            }
            else if (swxDevice is HaDevice haDevice)
            {
                // ReplicationFactor counts this node plus its partners, so a device with 2
                // partners gives 3.
                miverelDevice = new MiverelDevice()
                {
                    DeviceLUN = haDevice.scsiLun.ToString(),
                    SerialId = haDevice.serialId,
                    CacheMode = haDevice.cacheMode.ToString(),
                    CacheSize = haDevice.cacheSize,
                    DeviceId = haDevice.id,
                    IsWaitingAutosync = haDevice.waitingAutosync,
                    Name = haDevice.name,
                    ReplicationFactor = (int)haDevice.partnersCount + 1,
                    OwnerStorageIp = ip,
                    SectorSize = (int)haDevice.logicalSector,
                    Size = ValueConvertor.ConvertFrom32BitTo64(haDevice.sizeHigh, haDevice.sizeLow),
                    State = (int)haDevice.state,
                    SyncPercent = (int)haDevice.syncPercent,
                    SyncStatus = (int)haDevice.syncStatus,
                    SyncTrafficShare = (int)haDevice.syncTrafficShare,
                    WaitAutosynch = (int)haDevice.autosyncPriority,
                    DeviceType = haDevice.type.ToString(),
                    EstimatedTime = haDevice.syncTimeEstim.ToString(),
                    HaNodeType = haDevice.nodeType,
                    FilePath = haDevice.header,
                    IsHaDevice = true,
                    Storage = haDevice.storage,
                    MaintenanceMode = haDevice.maintenanceMode == HaMnModeStatus.Enabled ? true : false,
                    SyncPriority = GetSyncPriority((int)haDevice.syncTrafficShare, haDevice.nodeType),
                    FailoverType = haDevice.failoverType
                };

                if (miverelDevice.SyncStatus == 2)
                {
                    miverelDevice.EstimatedTime = haDevice.syncTimeEstim.ToString();
                }
            }
            

            return miverelDevice;
        }

        /// <summary>
        /// Maps a sync traffic share to a priority: any Mirror node gives negligible, otherwise 30
        /// gives low, 70 gives high, and exactly 50 gives normal.
        /// </summary>
        private static readonly Func<int, HaNodeType, MiverelSyncPriority> GetSyncPriority = (int percent, HaNodeType haNodeType) =>
        {
            if (haNodeType == HaNodeType.Mirror)
            {
                return MiverelSyncPriority.negligible;
            }

            if (percent < 50)
            {
                return MiverelSyncPriority.low;
            }

            if (percent > 50)
            {
                return MiverelSyncPriority.high;
            }

            return MiverelSyncPriority.normal;
        };

        /// <summary>
        /// The copy gets a new empty Partners list, so partner targets that hold this copy do not
        /// nest further partners inside it.
        /// </summary>
        private static MiverelTarget CloneWithEmptyPartners(MiverelTarget originalTarget)
        {
            var clone = originalTarget.Clone();
            clone.Partners = new List<MiverelTarget>();
            return clone;
        }

        /// <summary>
        /// Extension on the swx Server. The target's device is looked up by name in the given list,
        /// and for an HA device that list entry's FilePath is overwritten with its storage device's
        /// path, so the caller's object is changed.
        /// </summary>
        public static MiverelTarget GetMiverelTarget(this Server miverelServer, Target target, IEnumerable<MiverelDevice> devices, string ip)
        {
            // Only the target's first device name is used; if no converted device has that name,
            // device stays null and the target is returned with no ACLs or partners.
            var device = devices.FirstOrDefault(s => s.Name.Equals(target.devices.FirstOrDefault()));

            bool isHaDevice = device?.IsHaDevice ?? false;
            // Sessions are fetched before the device check, so a target without a device still
            // reports its raw session count.
            var sessions = miverelServer.GetTargetSessions(target.name);

            if (isHaDevice)
            {
                var storageDevice = devices.FirstOrDefault(d => d.Name == device.Storage);
                if (storageDevice != null)
                {
                    device.FilePath = storageDevice.FilePath;
                }
            }

            var newMiverelTarget = new MiverelTarget
            {
                Alias = target.alias,
                Id = target.id,
                Name = target.name,
                Device = device,
                NodeIp = ip,
                Sessions = sessions.Length,
                Interfaces = new List<MiverelInterface>(),
                SessionAndACLs = new List<SessionAndACL>(),
                Partners = new List<MiverelTarget>()
            };

            if (device != null)
            {
                var haPartners = miverelServer.GetHaPartners(device.Name);

                // Sessions are grouped by initiator string, with ActiveSession holding the number
                // of repeats: sessions a, a, b give two entries, a with 2 and b with 1.
                newMiverelTarget.SessionAndACLs = sessions
                    .GroupBy(s => s)
                    .Select(s => new SessionAndACL()
                    {
                        Id = s.Key,
                        DiskId = device.DeviceId,
                        ActiveSession = s?.Count() ?? 0,
                        Initiator = s.Key,
                        Protocol = SessionProtocol.iSCSI,
                        Status = SessionStatus.Allowed,
                        Type = SessionAndACLType.Session,
                        IsPartnerSession = haPartners.Any(p => p.target.Equals(s.Key))
                    })
                    .ToList();

                // Appends ACL records that name this target, skipping records whose sources
                // include any HA partner target, so partner links are not listed as client ACLs.
                newMiverelTarget
                    .SessionAndACLs
                    .AddRange(miverelServer.ACLRecordsIscsi
                    .Where(r =>
                    {
                        // Comparing with true turns a null targets list into a non-match.
                        if (r.targets?.Contains(target.name) == true)
                        {
                            // When haPartners is null, IsPartners receives null and returns false,
                            // so the record is kept.
                            return !IsPartners(haPartners?.Select(p => p.target), r?.sources);
                        }

                        return false;
                    })
                    .Select(r =>
                    {
                        // Initiator is the record's first source, or null when it has none.
                        var newSessionAndACL = new SessionAndACL
                        {
                            Id = r.id,
                            DiskId = device.DeviceId,
                            ActiveSession = 0,
                            Initiator = r?.sources?.ElementAtOrDefault(0),
                            Protocol = SessionProtocol.iSCSI,
                            Status = r.action == AclAction.aclAllow ? SessionStatus.Allowed : SessionStatus.Denied,
                            Type = SessionAndACLType.ACL,
                            Targets = r.targets?.ToArray(),
                            Sources = r.sources?.ToArray(),
                            Destinations = r.destinations?.ToArray()
                        };

                        return newSessionAndACL;
                    }));

                if (haPartners?.Length > 0)
                {
                    var targets = new List<MiverelTarget>();

                    foreach (var haPartner in haPartners)
                    {

                        // These are deferred queries: each enumeration below, in the Union for the
                        // partner and again for the local target, builds new interface objects.
                        // Each IP is written in dotted form from the four address bytes.
                        var hbChannels = haPartner.hbChannels.Select(x => new MiverelInterface
                        {
                            Ip = $"{x.ip.b1}.{x.ip.b2}.{x.ip.b3}.{x.ip.b4}",
                            Port = (int)x.port,
                            Type = SyncInterfaceType.Heartbeat,
                            IsDown = !x.valid,
                            Target = haPartner.target
                        });

                        var syncChannels = haPartner.syncChannels.Select(x => new MiverelInterface
                        {
                            Ip = $"{x.ip.b1}.{x.ip.b2}.{x.ip.b3}.{x.ip.b4}",
                            Port = (int)x.port,
                            Type = SyncInterfaceType.Synchronization,
                            IsDown = !x.valid,
                            Target = haPartner.target
                        });

                        var targetInfo = haPartner.target.Split(':')[1].Split('-', 2);
                        var nodeIp = targetInfo[0];
                        var name = targetInfo[1];

                        // The partner's device copies serial, failover, priority, maintenance and
                        // replication values from the local device, and takes sync state and node
                        // type from the partner record.
                        var partner = new MiverelTarget()
                        {
                            Alias = name,
                            Name = haPartner.target,
                            NodeIp = nodeIp,
                            Interfaces = hbChannels.Union(syncChannels).ToList(),
                            SessionAndACLs = new List<SessionAndACL>(),
                            Device = new MiverelDevice
                            {
                                OwnerStorageIp = nodeIp,
                                SerialId = device.SerialId,
                                SyncPercent = (int?)haPartner.syncPercent,
                                SyncStatus = (int)haPartner.syncStatus,
                                Name = name,
                                FailoverType = device.FailoverType,
                                SyncPriority = device.SyncPriority,
                                HaNodeType = haPartner.type,
                                EstimatedTime = haPartner.syncTimeEstim.ToString(),
                                DeviceLUN = haPartner.target,
                                DeviceType = haPartner.storageType,
                                MaintenanceMode = device.MaintenanceMode,
                                IsHaDevice = true,
                                ReplicationFactor = device.ReplicationFactor
                            },
                            Partners = new List<MiverelTarget>
                            {
                                CloneWithEmptyPartners(newMiverelTarget)
                            }
                        };

                        newMiverelTarget.Partners.Add(partner);
                        // The local target collects the channels of every partner in the order the
                        // partners come.
                        newMiverelTarget.Interfaces.AddRange(hbChannels.Union(syncChannels));
                        targets.Add(partner);
                    }

                    // Runs after all partners exist, so each partner can be given copies of every
                    // other partner, matched by Name; with partners P1 and P2, P1 holds the local
                    // copy and P2, and P2 holds the local copy and P1.
                    foreach (var partner in newMiverelTarget.Partners)
                    {
                        var partners = newMiverelTarget.Partners.Where(x => x.Name != partner.Name).Select(x => CloneWithEmptyPartners(x));
                        partner.Partners.AddRange(partners);
                    }

                    // Recounts sessions without those opened by partner targets, so only client
                    // connections are counted.
                    newMiverelTarget.Sessions = sessions.Where(session => !haPartners.Any(p => p.target.Equals(session))).Count();
                }
            }

            return newMiverelTarget;
        }

        /// <summary>
        /// True when any target string equals any source string, and false when either sequence is
        /// null or empty.
        /// </summary>
        private static bool IsPartners(IEnumerable<string> targets, IEnumerable<string> sources)
        {
            if (targets == null || sources == null)
                return false;

            foreach (var t in targets)
            {
                foreach (var source in sources)
                {
                    if (t == source) 
                        return true;
                }
            }

            return false;
        }
    }
}
