using System;
using LanroLia.Common.Data.Model;

namespace VSA.InterfaceProvider.Rest.Api.Models.Task;

/// <summary>
/// A background task of the appliance; TaskPlainMainInfo flattens it to a row.
/// </summary>
public class Task : ModelObject
{
    public Task(string id)
        : base(id)
    {
    }

    public DateTime StartTime { get; set; }

    public DateTime? FinishTime { get; set; }

    /// <summary>
    /// A TaskProgress while the percentage is known; anything else (or null) means unknown.
    /// </summary>
    public object? Progress { get; set; }

    /// <summary>
    /// Null until the task has a result.
    /// </summary>
    public TaskResult? Result { get; set; }

    public string Status { get; set; } = string.Empty;

    public TaskMetadata? Metadata { get; set; }
}
