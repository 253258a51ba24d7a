using System.Runtime.Serialization;

namespace Spdk.Client.Models;

/// <summary>
/// A client's connection to a high availability node.
/// </summary>
[DataContract]
public class ClientConnection
{
    [DataMember(Name = "id")]
    public int Id { get; set; }

    [DataMember(Name = "status")]
    public string Status { get; set; }
}
