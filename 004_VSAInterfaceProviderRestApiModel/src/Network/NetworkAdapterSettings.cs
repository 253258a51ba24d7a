using System;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// Settings of one network adapter; NetworkAdapterSettingsWithNodeId adds the node.
/// </summary>
[Serializable]
[DataContract]
public class NetworkAdapterSettings
{
}
