/*
 * Data for targets and what belongs to them: the backing device, sync and heartbeat interfaces,
 * sessions and ACL entries, partner targets, CHAP entries, and the storage info that lists all
 * targets.
 */
using System.Collections.Generic;

namespace MiveRel.Service.Client.Common.Types
{
    public class MiverelTarget
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string NodeIp { get; set; }
        public MiverelDevice Device { get; set; }
        public int Sessions { get; set; }
        public List<MiverelInterface> Interfaces { get; set; }
        public List<SessionAndACL> SessionAndACLs { get; set; }
        /// <summary>
        /// Partners are full targets themselves and can carry partners of their own.
        /// </summary>
        public List<MiverelTarget> Partners { get; set; }

        /// <summary>
        /// A shallow copy: lists and device are shared with this target.
        /// </summary>
        public MiverelTarget Clone()
        {
            // Changing a list through the clone also changes it for the original, while assigning
            // a new value to a property does not.
            return (MiverelTarget)MemberwiseClone();
        }
    }

    public class MiverelInterface
    {
        /// <summary>
        /// Type tells a synchronization interface from a heartbeat interface.
        /// </summary>
        public SyncInterfaceType Type { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Target { get; set; }
        public bool IsDown { get; set; }
    }

    public class SessionAndACL
    {
        public string Id { get; set; }
        public string DiskId { get; set; }
        /// <summary>
        /// One class serves both live sessions and ACL entries, and Type says which one it is.
        /// </summary>
        public SessionAndACLType Type { get; set; }
        public SessionProtocol Protocol { get; set; }
        public SessionStatus Status { get; set; }
        public string Initiator { get; set; }
        public int ActiveSession { get; set; }
        public bool IsPartnerSession { get; set; }
        public string[] Targets { get; set; }
        public string[] Sources { get; set; }
        public string[] Destinations { get; set; }
    }

    public class MiverelChap
    {
        /// <summary>
        /// Every field is set here and is read-only afterwards; no secrets are kept.
        /// </summary>
        public MiverelChap(string id, string target, string nameLocal, string namePeer)
        {
            Id = id;
            Target = target;
            NameLocal = nameLocal;
            NamePeer = namePeer;
        }

        public string Id { get; }
        public string Target { get; }
        public string NameLocal { get; }
        public string NamePeer { get; }
    }

    public class MiverelStorageInfo
    {
        public List<MiverelTarget> Targets { get; set; }
    }
}
