using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// A channel to a high availability partner node.
/// </summary>
[DataContract]
public class PartnerChannel : HaChannel
{
}
