/*
 * Carries the version, build and build date as plain strings, each written under its lower-camel
 * data-contract name.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
[DataContract]
public class EnvironmentVmInfo
{
    [DataMember(Name = "version")]
    public string? Version { get; set; }

    [DataMember(Name = "build")]
    public string? Build { get; set; }

    [DataMember(Name = "buildDate")]
    public string? BuildDate { get; set; }
}
