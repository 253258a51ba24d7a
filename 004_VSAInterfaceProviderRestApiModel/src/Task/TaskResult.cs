namespace VSA.InterfaceProvider.Rest.Api.Models.Task;

/// <summary>
/// How a finished task ended.
/// </summary>
public class TaskResult
{
    public ulong StatusCode { get; set; }
}
