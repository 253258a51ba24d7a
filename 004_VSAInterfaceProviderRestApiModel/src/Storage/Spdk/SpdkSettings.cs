/*
 * Holds SPDK settings: three CPU mask strings, the allocated memory in megabytes and the counts of
 * large and small buffers. The class derives from ModelBase, not ModelObject.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Spdk;

[DataContract]
public class SpdkSettings : ModelBase
{
    [DataMember(Name = "cpuMask")]
    public string CpuMask { get; set; }

    [DataMember(Name = "pollingThreadsCpuMask")]
    public string PollingCpuMask { get; set; }

    [DataMember(Name = "ftlCpuMask")]
    public string FtlCpuMask { get; set; }

    [DataMember(Name = "allocatedMemoryInMb")]
    public long AllocatedMemoryMb { get; set; }

    /// <summary>
    /// The C# names differ from the JSON names; for example, IoBufferSmallPoolCount maps to
    /// numberOfSmallBuffersInGPool.
    /// </summary>
    [DataMember(Name = "numberOfLargeBuffersInGPool")]
    public long BufferLargePoolCount { get; set; }

    [DataMember(Name = "numberOfSmallBuffersInGPool")]
    public long IoBufferSmallPoolCount { get; set; }
}
