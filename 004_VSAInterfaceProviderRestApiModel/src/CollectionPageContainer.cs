/*
 * Adds page size, page number and total row count to the collection container; only the full
 * constructor sets them. The two shorter constructors build an empty page whose paging values and
 * allElementsCount all stay 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[Serializable]
[DataContract]
public class CollectionPageContainer<T> : CollectionContainer<T>
{
    public CollectionPageContainer() : base(Enumerable.Empty<T>(), string.Empty)
    {
    }

    public CollectionPageContainer(string resourceId)
        : base(Enumerable.Empty<T>(), resourceId)
    {
    }

    public CollectionPageContainer(
        IEnumerable<T> collection,
        string resourceId,
        int pageSize,
        int pageNumber,
        int totalRowCount)
        : base(collection, resourceId)
    {
        // Stored as given, with no range checks. TotalRowCount is separate from allElementsCount,
        // which counts only the rows passed in, such as 20 rows on one page of a 45-row total.
        PageSize = pageSize;
        PageNumber = pageNumber;
        TotalRowCount = totalRowCount;
    }

    [DataMember(Name = "pageSize")]
    public int PageSize { get; private set; }

    [DataMember(Name = "pageNumber")]
    public int PageNumber { get; private set; }

    [DataMember(Name = "totalRowCount")]
    public int TotalRowCount { get; private set; }
}
