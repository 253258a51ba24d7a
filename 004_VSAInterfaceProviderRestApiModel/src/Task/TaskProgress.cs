namespace VSA.InterfaceProvider.Rest.Api.Models.Task;

/// <summary>
/// Known progress of a task.
/// </summary>
public class TaskProgress
{
    public uint PercentComplete { get; set; }
}
