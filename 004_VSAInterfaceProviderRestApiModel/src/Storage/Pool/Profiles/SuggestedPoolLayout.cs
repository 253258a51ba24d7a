/*
 * Holds a suggested pool layout: the allowed pool types, the rules for grouping disks and the ids
 * of the disks to use.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

[DataContract]
public class SuggestedPoolLayout : ModelObject
{
    /// <summary>
    /// The setter is private, so outside code cannot assign this after construction.
    /// </summary>
    [DataMember(Name = "allowedPoolTypes")]
    public IEnumerable<PoolType> AllowedPoolTypes { get; private set; }

    [DataMember(Name = "suggestedRules")]
    public IReadOnlyCollection<SuggestedRules> SuggestedRules { get; set; }

    /// <summary>
    /// Serialized as disks.
    /// </summary>
    [DataMember(Name = "disks")]
    public IEnumerable<string> AvailableDisks { get; set; }
}
