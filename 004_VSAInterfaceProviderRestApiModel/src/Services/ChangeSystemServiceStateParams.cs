/*
 * Carries the requested state of a system service, read from the JSON member action, which the
 * contract marks required.
 */
using System;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models.Services;

[Serializable, DataContract]
public class ChangeSystemServiceStateParams
{
    [DataMember(Name = "action", IsRequired = true)]
    public SystemServiceStateEnum NewState { get; set; }
}
