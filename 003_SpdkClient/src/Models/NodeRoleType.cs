/*
 * Lists node roles, read and written as their EnumMember strings through
 * DefaultingStringEnumConverter. That converter gets NodeRoleType.Unknown as its constructor
 * argument.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Library.Utils.JsonConverters;

namespace Spdk.Client.Models
{
    [JsonConverter(typeof(DefaultingStringEnumConverter), NodeRoleType.Unknown)]
    public enum NodeRoleType
    {
        [EnumMember(Value = @"UNKNOWN")]
        Unknown,
        [EnumMember(Value = @"LEADER")]
        Leader,
        [EnumMember(Value = @"REGULAR")]
        Regular,
        [EnumMember(Value = @"CANDIDATE")]
        Candidate,
    }
}
