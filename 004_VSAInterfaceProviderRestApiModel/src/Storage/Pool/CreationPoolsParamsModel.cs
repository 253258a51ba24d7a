/*
 * Wraps the pool creation requests under pools. The list starts empty and is
 * DataAnnotations-required, though the contract does not mark it IsRequired.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[Serializable, DataContract]
public class CreationPoolsParamsModel
{
    [Required]
    [DataMember(Name = "pools")]
    public List<CreationPoolParamsModel> Pools { get; set; } = new();
}
