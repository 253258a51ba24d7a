/*
 * Parameter names looked up in an event's parameter list; both classes hold the same SourceType
 * key.
 */
namespace VSA.InterfaceProvider.Rest.Api.Models;

public abstract class EventParametersKeys
{
    public const string NodeName = "node_name";
    public const string NodeId = "node_id";
    public const string EventSourceType = "SourceType";
}

public class EventNamedParametersKeys
{
    public const string EventSourceType = "SourceType";
}
