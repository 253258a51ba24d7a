/*
 * Flattens a task into a row of plain values for task lists. The copying constructor reads the
 * task's times, status, result code, progress and metadata, and puts defaults in place of missing
 * parts. The parameterless constructor lets JSON deserialization fill the properties directly. The
 * identifier goes to the base model and comes back out as taskId, and the start and finish times
 * are written through the date converter named on them.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.Serialization;
using VSA.InterfaceProvider.Rest.Api.Models;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using VSA.InterfaceProvider.Rest.Api.Models.Task;
using Task = VSA.InterfaceProvider.Rest.Api.Models.Task.Task;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;

[ElementKey]
[DataContract(Name = "TaskPlainMainInfo")]
public class TaskPlainMainInfo : ModelObject
{
    public TaskPlainMainInfo(Task task) : base(task.Id)
    {
        StartTime = task.StartTime;
        FinishTime = task.FinishTime;
        // Progress counts only when it is a TaskProgress. Otherwise the fallback uint.MaxValue is
        // cast to int, which gives -1 under the default unchecked arithmetic, so -1 stands for
        // unknown progress.
        PercentComplete = (int)((task.Progress as TaskProgress)?.PercentComplete ?? uint.MaxValue);
        // A task without a result reports status code 0.
        StatusCode = task.Result?.StatusCode ?? 0;
        Status = task.Status;
        // Missing metadata leaves entity, caller and action as empty strings, but node name and
        // node id as null.
        EntityName = task.Metadata?.EntityName ?? string.Empty;
        CallerName = task.Metadata?.CallerName ?? string.Empty;
        ActionType = task.Metadata?.ActionType ?? string.Empty;
        NodeName = task.Metadata?.NodeName;
        NodeId = task.Metadata?.NodeId;
    }

    [JsonConstructor]
    public TaskPlainMainInfo()
    {
    }

    [DataMember(Name = "nodeName")]
    public string? NodeName { get; set; }

    [DataMember(Name = "nodeId")]
    public string? NodeId { get; set; }

    /// <summary>
    /// Read-only alias of the base identifier, so it matches the id given to the base constructor.
    /// </summary>
    [DataMember(Name = "taskId", Order = 2)]
    public string TaskId => Id;

    [VisibleMember("IDS_TASK_ENTITY_TYPE")]
    [DataMember(Name = "entityType", Order = 3)]
    public string EntityType { get; set; } = default!;

    [VisibleMember("IDS_TASK_ENTITY_NAME")]
    [DataMember(Name = "entityName", Order = 4)]
    public string? EntityName { get; set; }

    [VisibleMember("IDS_TASK_CALLER_NAME")]
    [DataMember(Name = "callerName", Order = 5)]
    public string CallerName { get; set; }

    [VisibleMember("IDS_TASK_STATUS")]
    [DataMember(Name = "status", Order = 5)]
    public string Status { get; set; }

    [VisibleMember("IDS_TASK_START_TIME")]
    [DataMember(Name = "startTime", Order = 6)]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime StartTime { get; set; }

    [VisibleMember("IDS_TASK_FINISH_TIME")]
    [DataMember(Name = "finishTime", Order = 7)]
    [JsonConverter(typeof(JsonDateTimeConverter))]
    public DateTime? FinishTime { get; set; }

    [DataMember(Name = "actionType")]
    public string ActionType { get; set; }

    [DataMember(Name = "percentComplete")]
    public int PercentComplete { get; set; }

    [DataMember(Name = "statusCode")]
    public ulong StatusCode { get; set; }

    [DataMember(Name = "message")]
    public string? Message { get; set; }

    [DataMember(Name = "resultValue")]
    public object? ResultValue { get; set; }
}
