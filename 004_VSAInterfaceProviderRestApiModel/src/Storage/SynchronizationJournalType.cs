using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// Where an HA device keeps its synchronization journal.
/// </summary>
[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum SynchronizationJournalType
{
    [EnumMember(Value = "none")] None,
    [EnumMember(Value = "disk")] Disk
}
