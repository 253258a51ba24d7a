using Newtonsoft.Json;
using Spdk.Client.Models;

namespace Spdk.Client;

/// <summary>
/// The python scripts execution output
/// </summary>
public class ResultOutput
{
    /// <summary>
    ///     Executed command type
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    ///     Execution status
    /// </summary>
    [JsonProperty("status")]
    public ExecutionStatus Status { get; set; }

    /// <summary>
    ///     Execution result
    /// </summary>
    [JsonProperty("result")]
    public string Result { get; set; } = null!;
}
