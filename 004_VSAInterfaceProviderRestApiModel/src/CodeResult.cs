/*
 * Pairs a numeric status code with an optional message, on top of the short model base.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[DataContract]
public class CodeResult : ShortModelObject
{
    [DataMember(Name = "statusCode")]
    public int StatusCode { get; set; }

    [DataMember(Name = "message")]
    public string? Message { get; set; }
}
