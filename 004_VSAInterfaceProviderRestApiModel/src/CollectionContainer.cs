/*
 * Wraps a sequence as a JSON object with rows and allElementsCount, always under the fixed base id
 * "collection".
 */
using LanroLia.Common.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VSA.InterfaceProvider.Rest.Api.Models;

[Serializable]
[DataContract]
public class CollectionContainer<T> : ModelObject
{
    [JsonConstructor]
    public CollectionContainer(
        [JsonProperty("rows")]
        IEnumerable<T> collection,
        [JsonProperty("allElementsCount")]
        string resourceId)
        : base("collection")
    {
        // A null collection leaves the count at 0 and is replaced by an empty sequence, so
        // Collection is never null. Count() enumerates the sequence here, and serialization
        // enumerates it again.
        if (collection != null)
        {
            ElementsCount = collection.Count();
        }

        Collection = collection ?? Enumerable.Empty<T>();
    }

    [DataMember(Name = "allElementsCount")]
    public int ElementsCount { get; private set; }

    [DataMember(Name = "rows")]
    public IEnumerable<T> Collection { get; private set; }
}
