using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// The time zone settings of a node's host.
/// </summary>
[DataContract]
public class HostTimeZoneSettingsModel
{
}
