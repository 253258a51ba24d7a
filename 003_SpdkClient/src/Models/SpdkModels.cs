/*
 * Defines data contracts for NVMe-oF subsystems read from JSON. A subsystem holds its NQN, listen
 * addresses, namespaces and serial number, and a listener holds its transport, address and port.
 * Controller host entries and transports are also modelled. Plain startup parameters for the
 * service sit alongside them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spdk.Client.Models.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Spdk.Client.Models;

public class ServiceInitParams
{
    /// <summary>
    /// Paths start as empty strings rather than null, so reading them when unset still yields a
    /// string.
    /// </summary>
    public string ScriptsPath { get; set; } = string.Empty;
    public string ServicePath { get; set; } = string.Empty;
    public long AllocateMemoryInMb { get; set; }
}


[DataContract]
public class Subsystem
{
    [DataMember(Name = "nqn")]
    public string Nqn { get; set; }
    [DataMember(Name = "listen_addresses")]
    public IEnumerable<Listener> Listeners { get; set; }
    [DataMember(Name = "namespaces")]
    public IEnumerable<Namespace> Namespaces { get; set; }
    [DataMember(Name = "serial_number")]
    public string SerialNumber { get; set; }
}

[DataContract]
public class Listener
{
    /// <summary>
    /// The transport enum is converted by name through StringEnumConverter instead of being read as
    /// a number.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [DataMember(Name = "transport")]
    public TransportTypeEnum Transport { get; set; }
    [DataMember(Name = "traddr")]
    public string Ip { get; set; }
    /// <summary>
    /// trsvcid is mapped to an int, so a non-numeric service id cannot be held here.
    /// </summary>
    [DataMember(Name = "trsvcid")]
    public int Port { get; set; }
}

[DataContract]
public class SubsystemController
{
    [DataMember(Name = "hostnqn")]
    public string HostNqn { get; set; }
    [DataMember(Name = "num_io_qpairs")]
    public int NumIoQpairs { get; set; }
}

/// <summary>
/// Has no members, so deserializing into it keeps nothing from the JSON.
/// </summary>
[DataContract]
public class SubsystemListener
{
}

[DataContract]
public class Transport
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [DataMember(Name = "trtype")]
    public TransportTypeEnum TransportType { get; set; }
}
