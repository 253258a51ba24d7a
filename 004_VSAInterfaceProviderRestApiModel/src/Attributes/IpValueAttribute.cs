using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;

namespace VSA.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Accepts an IP address. With ipv4Only an address must be an IPv4 address in dotted-quad form
/// (four decimal parts, such as 10.0.0.1); without it an IPv6 address passes too. Null and empty
/// pass, so Required decides whether a value must be there.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class IpValueAttribute : ValidationAttribute
{
    public IpValueAttribute(bool ipv4Only)
        : base("The {0} field is not a valid IP address.")
    {
        IPv4Only = ipv4Only;
    }

    public bool IPv4Only { get; }

    public override bool IsValid(object? value)
    {
        if (value is not string text || text.Length == 0)
        {
            return true;
        }

        if (!IPAddress.TryParse(text, out var address))
        {
            return false;
        }

        // TryParse also takes short IPv4 forms such as "10.1", so an IPv4 address must read back
        // as the text given.
        if (address.AddressFamily == AddressFamily.InterNetwork)
        {
            return address.ToString() == text;
        }

        return !IPv4Only && address.AddressFamily == AddressFamily.InterNetworkV6;
    }
}
