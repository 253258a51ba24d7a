/*
 * Exercises the REST models with Newtonsoft in three steps. An event wrapped in an event-log row
 * is serialized, and a pool read from fixed JSON is written back out. Two target addresses then go
 * through data-annotation validation: one well-formed, one with only three octets.
 */
using System.ComponentModel.DataAnnotations;
using LanroLia.Common.DTO.Events;
using Newtonsoft.Json;
using VSA.InterfaceProvider.Rest.Api.Models;
using VSA.InterfaceProvider.Rest.Api.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

namespace Examples
{
    /// <summary>J4.1–J4.4: an event row and a pool (with its available actions) as JSON; a good and a bad target address validated.</summary>
    internal static class ModelsExample
    {
        /// <summary>
        /// Newtonsoft's reader accepts single quotes, which keeps this literal free of escaped
        /// double quotes.
        /// </summary>
        private const string PoolJson =
            "{'id':'pool-1','poolName':'pool1','type':'general','nodeId':'node-1','nodeName':'node1','disksId':['d1','d2'],'hotSpareDisksId':[],'failedDisksId':['d3'],"
            + "'disks':['sda','sdb'],'hotSpareDisks':[],'failedDisks':['sdc'],'failedRemovedDisks':[],'state':'degraded','usableCapacityBytes':1000,'rawCapacityBytes':2000,"
            + "'freeSpaceBytes':600,'numberOfGroups':1,'poolType':'mirror','setLimitForPoolCapacity':false,'hasVirtualDisks':false,'hasShares':false,'hasVolumes':true,"
            + "'oldVersion':false,'limitedSupport':false,'availableActions':{'actions':[]},'chunkSizeBytes':4096}";

        public static Task RunAsync(string[] args)
        {
            var model = new EventModel("event-1")
            {
                CreationTime = DateTime.UtcNow,
                RecordId = 1,
                EventSeverity = ELogEventSeverity.Warning,
                Message = "Disk sdc failed",
                Provider = new EventProvider("storage", "Storage"),
            };
            Console.WriteLine("Event row: " + JsonConvert.SerializeObject(new EventLogsModel(model)));

            // Serializing the pool right after reading it shows which fields the model keeps, and
            // under which names.
            var pool = JsonConvert.DeserializeObject<StoragePool>(PoolJson);
            Console.WriteLine("Pool: " + JsonConvert.SerializeObject(pool));

            foreach (var address in new[] { new TargetAddress { Ip = "127.0.0.1", Port = 4420 }, new TargetAddress { Ip = "127.0.0", Port = 4420 } })
            {
                var results = new List<ValidationResult>();
                // validateAllProperties makes the validator check every attribute rather than only
                // Required ones, so the address format rules run.
                var valid = Validator.TryValidateObject(address, new ValidationContext(address), results, validateAllProperties: true);
                Console.WriteLine($"TargetAddress {address.Ip}: {(valid ? "valid" : string.Join("; ", results.Select(r => r.ErrorMessage)))}");
            }
            return Task.CompletedTask;
        }
    }
}
