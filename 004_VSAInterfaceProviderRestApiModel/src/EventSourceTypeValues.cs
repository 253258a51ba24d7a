/*
 * Text values for an event's source type parameter.
 */
namespace VSA.InterfaceProvider.Rest.Api.Models;

public class EventSourceTypeValues
{
    public const string Appliance = "Appliance";
    public const string Storage = "Storage";
    public const string Network = "Network";
}
