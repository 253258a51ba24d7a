/*
 * Gives a layout's space figures: an efficiency label, a usable-capacity coefficient and a
 * reservation percentage with its minimum and maximum.
 */
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class SpaceSettings
{
    [DataMember(Name = "spaceEfficiency")]
    public string SpaceEfficiency { get; set; }

    [DataMember(Name = "usableCapacityCoefficient")]
    public double UsableCapacityCoefficient { get; set; }

    [DataMember(Name = "spaceReservationOptAvailable")]
    public bool SpaceReservationOptAvailable { get; set; }

    /// <summary>
    /// The percentage and its bounds are whole numbers that read 0 when absent; this class stores
    /// them without relating them to each other.
    /// </summary>
    [DataMember(Name = "spaceReservationPercent")]
    public int SpaceReservationPercent { get; set; }

    [DataMember(Name = "spaceReservationPercentMin")]
    public int SpaceReservationPercentMin { get; set; }

    [DataMember(Name = "spaceReservationPercentMax")]
    public int SpaceReservationPercentMax { get; set; }
}
