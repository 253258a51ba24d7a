/*
 * Pins the JSON contract and validation rules of the REST API models: property names, enum
 * spellings and date formats when written, defaults and fallbacks when read, and the members that
 * DataAnnotations validation rejects. Each test builds models from JSON literals or initializers
 * and round-trips them through Newtonsoft.Json. It then asserts on parsed JObject tokens or on
 * substrings of the written text. PoolJson and Created are shared fixtures. Validate, Errors and
 * Members run full-property validation and flatten the results into messages or member names.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VSA.InterfaceProvider.Rest.Api.Models;
using VSA.InterfaceProvider.Rest.Api.Models.Actions;
using VSA.InterfaceProvider.Rest.Api.Models.Network;
using VSA.InterfaceProvider.Rest.Api.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.InterfaceProvider.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using VSA.InterfaceProvider.Rest.Api.Models.Task;
using ApiTask = VSA.InterfaceProvider.Rest.Api.Models.Task.Task;

namespace BackEnd.Tests.VSAInterfaceProviderRestApiModel
{
    public class RestApiModelTests
    {
        /// <summary>
        /// Single-quoted JSON, which Newtonsoft accepts; the round-trip test expects the degraded
        /// state, mirror type and disk3 failure written here, and the rebuild test overrides state
        /// and failedDisks on a fresh parse.
        /// </summary>
        private const string PoolJson =
            "{'id':'pool-1','poolName':'pool1','type':'general','nodeId':'n1','nodeName':'node1','disksId':['id1','id2'],'hotSpareDisksId':[],"
            + "'failedDisksId':['id3'],'disks':['disk1','disk2'],'hotSpareDisks':[],'failedDisks':['disk3'],'failedRemovedDisks':[],'state':'degraded',"
            + "'usableCapacityBytes':100,'rawCapacityBytes':200,'freeSpaceBytes':50,'numberOfGroups':1,'poolType':'mirror','setLimitForPoolCapacity':false,"
            + "'hasVirtualDisks':false,'hasShares':false,'hasVolumes':true,'oldVersion':false,'limitedSupport':false,'availableActions':{'actions':[]},'chunkSizeBytes':4096}";

        /// <summary>
        /// A fixed UTC instant with non-zero milliseconds, so written dates show whether they keep
        /// three fractional digits and a Z suffix.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2026, 3, 4, 5, 6, 7, 89, DateTimeKind.Utc);

        [Fact]
        public void ContractReadsAndWritesPagesAdaptersPoolsAndVolumes()
        {
            // The nested ipv4Properties values differ from the top-level ones; the written row
            // shows the nested address and DHCP flag, so those are what the model exposes.
            var adapter = JsonConvert.DeserializeObject<NetworkAdapter>(
                "{'id':'a1','name':'eth0','status':'up','role':'data','availableActions':['edit'],'ipAddress':'1.1.1.1','isDhcpEnabled':false,"
                + "'ipv4Properties':{'isDhcpEnabled':true,'ipAddress':'10.0.0.5'}}");
            // The written JSON shows 2 as pageNumber and 45 as totalRowCount, while
            // allElementsCount is 1, the number of rows, not any argument passed in.
            var page = new CollectionPageContainer<NetworkAdapter>(new[] { adapter }, "adapters", 20, 2, 45);
            var pageJson = JObject.Parse(JsonConvert.SerializeObject(page));
            Assert.Equal(1, (int)pageJson["allElementsCount"]);
            Assert.Equal(45, (int)pageJson["totalRowCount"]);
            Assert.Equal(2, (int)pageJson["pageNumber"]);
            // The id is written as collection, not the name passed to the constructor.
            Assert.Equal("collection", (string)pageJson["id"]);
            var row = pageJson["rows"][0];
            Assert.Equal("a1", (string)row["id"]);
            Assert.Equal("10.0.0.5", (string)row["ipAddress"]);
            Assert.True((bool)row["isDhcpEnabled"]);
            Assert.Equal("up", (string)row["status"]);
            Assert.Equal("edit", (string)row["availableActions"][0]);

            // Reading back as the non-paged container gives a count of one row and maps the role
            // string data to the enum.
            var read = JsonConvert.DeserializeObject<CollectionContainer<NetworkAdapter>>(pageJson.ToString());
            Assert.Equal(1, read.ElementsCount);
            Assert.Equal(NetworkAdapterRoleType.Data, read.Collection.Single().Role);
            Assert.Equal("10.0.0.5", read.Collection.Single().IpAddress);
            // Null rows read as an empty collection, and ElementsCount follows the rows, 0,
            // ignoring allElementsCount 3.
            var empty = JsonConvert.DeserializeObject<CollectionContainer<NetworkAdapter>>("{'rows':null,'allElementsCount':3}");
            Assert.Empty(empty.Collection);
            Assert.Equal(0, empty.ElementsCount);

            var pool = JsonConvert.DeserializeObject<StoragePool>(PoolJson);
            Assert.Equal(("pool-1", StorageState.Degraded, PoolType.Mirror), (pool.Id, pool.State, pool.PoolType));
            // type stays the raw string general while poolType and state read as enums; failed
            // disk names survive the round trip.
            var poolJson = JObject.Parse(JsonConvert.SerializeObject(pool));
            Assert.Equal("general", (string)poolJson["type"]);
            Assert.Equal("disk3", (string)poolJson["failedDisks"][0]);
            // A pool with only id and name fails to read, so some other pool properties are
            // required on input.
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<StoragePool>("{'id':'pool-2','poolName':'p'}"));

            // Lower-case mountpoint binds to MountPoint, and sizeBytes is written back as
            // usableCapacityBytes with the same value 5.
            var volume = JsonConvert.DeserializeObject<StorageVolume>(
                "{'id':'v1','nodeId':'n1','volumeName':'vol1','mountpoint':'/mnt/vol1','sizeBytes':5,'state':'online','type':'xfs','poolType':'raid5'}");
            Assert.Equal(("v1", "vol1", "/mnt/vol1", VolumeState.Online), (volume.Id, volume.VolumeName, volume.MountPoint, volume.State));
            var volumeJson = JObject.Parse(JsonConvert.SerializeObject(volume));
            Assert.Equal(5, (long)volumeJson["usableCapacityBytes"]);
            Assert.Equal("raid5", (string)volumeJson["poolType"]);

            // The JSON id binds to DiskId and newType to the journal enum; for register params
            // volumeName and volumeTarget bind to Name and Target, in each partner as well.
            var sync = JsonConvert.DeserializeObject<ChangeSyncStrategyModel>("{'id':'disk-1','newType':'disk','nodeId':'n1','nodes':[{'nodeId':'n1'}]}");
            Assert.Equal(("disk-1", SynchronizationJournalType.Disk), (sync.DiskId, sync.NewType));
            var register = JsonConvert.DeserializeObject<VirtualVolumeRegisterParams>(
                "{'volumeName':'lun1','volumeTarget':'t1','nodeId':'n1','partners':[{'volumeTarget':'t2','nodeId':'n2','ip':'127.0.0.2'}]}");
            Assert.Equal(("lun1", "t1", "t2"), (register.Name, register.Target, register.Partners.Single().Target));
        }

        /// <summary>
        /// Shows what CustomPropertyConverter writes: a DataMember without a name keeps the C#
        /// name, a named one uses its name, null values are still written, and dates get the
        /// millisecond UTC form.
        /// </summary>
        [JsonConverter(typeof(CustomPropertyConverter))]
        private class Labelled
        {
            [DataMember] public Dictionary<string, string> Labels { get; set; } = new() { ["rack"] = "r1" };
            [DataMember(Name = "tags")] public Dictionary<string, string> Tags { get; set; }
            [DataMember] public DateTime Seen { get; set; } = Created;
        }

        [Fact]
        public void EventRowsAreWrittenWithDataMemberNamesAndUtcMilliseconds()
        {
            // EntityName is left empty so the logs row can show its placeholder instead.
            var model = new EventModel("e1")
            {
                CreationTime = Created,
                RecordId = 7,
                Message = "disk failed",
                EventCode = "E7",
                EventSeverity = ELogEventSeverity.Warning,
                EntityName = "",
            };

            // The event itself writes creationTimeUtc and eventCode but no dateStart.
            var eventJson = JsonConvert.SerializeObject(model);
            Assert.Contains("\"creationTimeUtc\":\"2026-03-04T05:06:07.089Z\"", eventJson);
            Assert.Contains("\"eventCode\":\"E7\"", eventJson);
            Assert.DoesNotContain("dateStart", eventJson);

            // EventLogsModel copies CreationTime into both dateStart and dateEnd and writes
            // severity under two names. It writes source and providerName as empty strings and a
            // fixed eventType, with no eventCode. The model's own DateStart stays default, so the
            // copy does not write back.
            var logs = JsonConvert.SerializeObject(new EventLogsModel(model));
            Assert.Equal(default, model.DateStart);
            foreach (var expected in new[]
            {
                "\"id\":\"e1\"", "\"severity\":\"Warning\"", "\"severityType\":\"Warning\"", "\"source\":\"\"", "\"recordId\":7",
                "\"providerName\":\"\"", "\"entityName\":\"not implemented\"", "\"dateStart\":\"2026-03-04T05:06:07.089Z\"",
                "\"dateEnd\":\"2026-03-04T05:06:07.089Z\"", "\"eventType\":\"system\"",
            })
            {
                Assert.Contains(expected, logs);
            }
            Assert.DoesNotContain("eventCode", logs);

            // With a real entity name and a provider, EventLogsMainInfo still writes not
            // implemented and an empty type, and takes providerName from the provider's second
            // constructor argument; EventLogsModel now writes the real name.
            model.EntityName = "disk 01";
            model.Provider = new EventProvider("p1", "storage");
            var mainInfo = JsonConvert.SerializeObject(new EventLogsMainInfo(model));
            foreach (var expected in new[] { "\"entityName\":\"not implemented\"", "\"type\":\"\"", "\"providerName\":\"storage\"", "\"creationTimeUtc\":\"2026-03-04T05:06:07.089Z\"" })
            {
                Assert.Contains(expected, mainInfo);
            }
            Assert.Contains("\"entityName\":\"disk 01\"", JsonConvert.SerializeObject(new EventLogsModel(model)));
            Assert.Equal("{\"Labels\":{\"rack\":\"r1\"},\"tags\":null,\"Seen\":\"2026-03-04T05:06:07.089Z\"}", JsonConvert.SerializeObject(new Labelled()));
        }

        [Fact]
        public void RebuildIsOfferedOnlyForANotBrokenPoolWithFailedDisks()
        {
            // Degraded with a failed disk offers rebuild; broken with a failed disk does not;
            // degraded with no failed disks does not.
            foreach (var (state, failedDisks, expected) in new[]
            {
                ("degraded", new[] { "disk3" }, true),
                ("broken", new[] { "disk3" }, false),
                ("degraded", new string[0], false),
            })
            {
                // Each case starts from a fresh parse and overrides only state and failedDisks.
                // The JSON actions list is empty, yet in every case here the read pool carries
                // exactly one rebuild action.
                var json = JObject.Parse(PoolJson);
                json["state"] = state;
                json["failedDisks"] = new JArray(failedDisks);
                var pool = json.ToObject<StoragePool>();

                var action = Assert.Single(pool.AvailableActions.Actions);
                Assert.Equal((PoolState.Rebuild, expected), (action.Action, action.IsAvailable));
                // The action enum is written in lower case and the flag as isAvailable, matching
                // the value read.
                var written = JObject.Parse(JsonConvert.SerializeObject(pool))["availableActions"]["actions"][0];
                Assert.Equal("rebuild", (string)written["action"]);
                Assert.Equal(expected, (bool)written["isAvailable"]);
            }
        }

        [Fact]
        public void ValidationRejectsBadNamesAddressesAndMissingFields()
        {
            // A witness node passes without VolumeId, while a data node with an empty VolumeId
            // yields exactly the message VolumeId is null.
            Assert.Empty(Errors(new StorageNodeParams { NodeId = "n1", Type = EditStorageNodeType.MiveRelWitness }));
            Assert.Equal(new[] { "VolumeId is null" }, Errors(new StorageNodeParams { NodeId = "n1", Type = EditStorageNodeType.MiveRelDataNode, VolumeId = "" }));

            // A valid baseline; each assert changes one field so that exactly one member name is
            // reported.
            NvmfVirtualVolumeCreationParams Simple(string name, string volumeId) =>
                new() { Name = name, VolumeId = volumeId, TargetName = "target.1", NodeConfig = new VirtualVolumeNode() };
            Assert.Empty(Errors(Simple("vol-1", "v1")));
            // The space or the exclamation mark makes the name invalid.
            Assert.Equal(new[] { "Name" }, Members(Simple("bad name!", "v1")));
            Assert.Equal(new[] { "VolumeId" }, Members(Simple("vol-1", "")));

            // For the HA params an empty target name is accepted but one starting with a hyphen is
            // not, and a null Nodes list is reported under Nodes.
            HaNvmfVirtualVolumeCreationParams Ha(string targetName) => new() { Name = "ha_1", TargetName = targetName };
            Assert.Empty(Errors(Ha("")));
            Assert.Equal(new[] { "TargetName" }, Members(Ha("-target")));
            Assert.Equal(new[] { "Nodes" }, Members(new HaNvmfVirtualVolumeCreationParams { Name = "ha_1", Nodes = null }));

            Assert.Empty(Errors(new TargetAddress { Ip = "192.168.0.10", Port = 4420 }));
            // Empty, too few octets, an octet above 255, an IPv6 address and a host name each fail
            // on Ip alone, so Port left at its default is not flagged.
            foreach (var ip in new[] { "", "10.1", "300.1.1.1", "fe80::1", "host" })
            {
                Assert.Equal(new[] { "Ip" }, Members(new TargetAddress { Ip = ip }));
            }
        }

        [Fact]
        public void TaskRowTakesProgressResultAndMetadataOrTheirDefaults()
        {
            // Progress and Result given as objects fill the percent and status code; Metadata
            // fills the five name fields.
            var task = new ApiTask("t1")
            {
                StartTime = Created,
                Status = "Running",
                Progress = new TaskProgress { PercentComplete = 40 },
                Result = new TaskResult { StatusCode = 3 },
                Metadata = new TaskMetadata { EntityName = "pool1", CallerName = "admin", ActionType = "create", NodeName = "node1", NodeId = "n1" },
            };
            var row = new TaskPlainMainInfo(task);
            Assert.Equal(("t1", 40, 3UL, "Running"), (row.TaskId, row.PercentComplete, row.StatusCode, row.Status));
            Assert.Equal(("pool1", "admin", "create", "node1", "n1"), (row.EntityName, row.CallerName, row.ActionType, row.NodeName, row.NodeId));

            // Progress given as a plain string yields -1 percent; with no Result the status code
            // is 0. Missing metadata leaves three text fields empty and both node fields null.
            var bare = new TaskPlainMainInfo(new ApiTask("t2") { Progress = "indeterminate" });
            Assert.Equal((-1, 0UL), (bare.PercentComplete, bare.StatusCode));
            Assert.Equal(("", "", ""), (bare.EntityName, bare.CallerName, bare.ActionType));
            Assert.Null(bare.NodeName);
            Assert.Null(bare.NodeId);

            // The start time is written in the millisecond UTC form and an unset finish time as
            // null; reading back keeps the value with Kind Utc.
            var json = JsonConvert.SerializeObject(row);
            Assert.Contains("\"startTime\":\"2026-03-04T05:06:07.089Z\"", json);
            Assert.Contains("\"finishTime\":null", json);
            var read = JsonConvert.DeserializeObject<TaskPlainMainInfo>(json);
            Assert.Equal(("t1", Created, DateTimeKind.Utc, 40), (read.TaskId, read.StartTime, read.StartTime.Kind, read.PercentComplete));
            Assert.Null(read.FinishTime);
        }

        /// <summary>
        /// validateAllProperties true makes attributes other than Required, such as patterns and
        /// ranges, run too; the bool result is dropped and only the collected results count.
        /// </summary>
        private static List<ValidationResult> Validate(object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, validateAllProperties: true);
            return results;
        }

        /// <summary>
        /// One message per failed rule, in the order the validator reports them.
        /// </summary>
        private static string[] Errors(object model) => Validate(model).Select(r => r.ErrorMessage).ToArray();

        /// <summary>
        /// Flattens member names, so a result naming two members contributes both.
        /// </summary>
        private static string[] Members(object model) => Validate(model).SelectMany(r => r.MemberNames).ToArray();
    }
}
