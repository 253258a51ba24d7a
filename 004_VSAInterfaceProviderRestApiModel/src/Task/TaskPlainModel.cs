using System;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;

namespace VSA.InterfaceProvider.Rest.Api.Models.Task;

/// <summary>
/// A remote node's task as its task API answers it: the TaskPlainMainInfo row, with the names the
/// remote node client reads it by.
/// </summary>
public class TaskPlainModel : TaskPlainMainInfo
{
    /// <summary>
    /// From the start to the finish, or to now while the task runs.
    /// </summary>
    public TimeSpan Duration => (FinishTime ?? DateTime.UtcNow) - StartTime;

    /// <summary>
    /// Percent complete; -1 when unknown.
    /// </summary>
    public int Progress => PercentComplete;

    public string CurrentOperation => ActionType;
}
