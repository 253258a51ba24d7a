namespace VSA.InterfaceProvider.Rest.Api.Models.Events;

/// <summary>
/// Which page of events or tasks to read, sent in the query.
/// </summary>
public class PaginationParams
{
    public int PageNumber { get; set; }

    public int PageSize { get; set; }

    public string Order { get; set; }
}
