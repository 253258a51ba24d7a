namespace VSA.InterfaceProvider.Rest.Api.Models.Task;

/// <summary>
/// What a task acts on, who started it and where it runs.
/// </summary>
public class TaskMetadata
{
    public string? EntityName { get; set; }

    public string? CallerName { get; set; }

    public string? ActionType { get; set; }

    public string? NodeName { get; set; }

    public string? NodeId { get; set; }
}
