/*
 * Returns the identifier of a started background operation; the constructor uses the same uid as
 * both the base id and taskId.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

public class AsyncOperationResult : ModelObject
{
    public AsyncOperationResult(string uid)
        : base(uid)
    {
        TaskId = uid;
    }

    [DataMember(Name = "taskId")]
    public string TaskId { get; set; }
}
