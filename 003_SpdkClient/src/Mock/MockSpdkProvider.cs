/*
 * Implements ISpdkProvider from constants alone: query methods hand back fixed JSON strings, or a
 * plain-text table for block-device status, and most change methods complete with an empty string
 * without checking their arguments. The class has no fields, so nothing a caller creates or
 * deletes ever shows up in a later query, and calls need no particular order. The samples refer to
 * each other by name and uuid, forming one chain from two NVMe bdevs through an FTL bdev, a RAID
 * volume, a logical volume store and one logical volume to the NVMe-oF subsystem and listener that
 * export it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Spdk.Client.Mock;

/// <summary>
/// Methods here that return a task build it with Task.FromResult, so the task is already complete
/// when the caller gets it and an await continues synchronously; tests cannot use this class to
/// exercise timeouts, cancellation or the interleaving of concurrent calls. Because it holds no
/// fields, one instance can serve any number of tests without being reset between them.
/// </summary>
public class MockSpdkProvider : ISpdkProvider
{
    /// <summary>
    /// Shaped like a saved bdev subsystem configuration rather than a device listing: a config
    /// array of bdev_nvme_attach_controller calls, each with a transport type, controller name and
    /// PCI address under params. GetNvmeDevicesAsync returns it unchanged, so a consumer reads the
    /// device list out of config[].params. Being private, it can change without rebuilding other
    /// assemblies, unlike the public constants below.
    /// </summary>
    private const string NvmeDisksJson = """
                                         {
                                         "subsystem": "bdev",
                                         "config": [
                                         {
                                         "method": "bdev_nvme_attach_controller",
                                         "params": {
                                         "trtype": "PCIe",
                                         "name":"Nvme0",
                                         "traddr":"0000:14:00.0"
                                         }
                                         },{
                                         "method": "bdev_nvme_attach_controller",
                                         "params": {
                                         "trtype": "PCIe",
                                         "name":"Nvme1",
                                         "traddr":"0000:1c:00.0"
                                         }
                                         }
                                         ]
                                         }
                                         
                                         """;

    /// <summary>
    /// Five bdevs in the order a stack is built: two NVMe namespaces; ftl0, whose
    /// driver_specific.ftl names nvme0n1 as base and nvme1n1 as cache; csal_raid0, raid0 over the
    /// single base ftl0 with the same num_blocks; and a logical volume named by its uuid, aliased
    /// csal_lvs/lv01, whose lvol_store_uuid matches LVolStoresJson. driver_specific takes a
    /// different shape per kind, and only nvme1n1 carries md_size, md_interleave and dif_type, so
    /// models must treat these as optional. Example: 26214400 blocks × 4096 bytes = 107374182400
    /// bytes, 100 GiB.
    /// </summary>
    private const string BDevsJson = """

                                     [
                                       {
                                         "name": "nvme0n1",
                                         "aliases": [
                                           "01000000-0000-0000-5cd2-e4424f585551"
                                         ],
                                         "product_name": "NVMe disk",
                                         "block_size": 4096,
                                         "num_blocks": 390703446,
                                         "uuid": "01000000-0000-0000-5cd2-e4424f585551",
                                         "assigned_rate_limits": {
                                           "rw_ios_per_sec": 0,
                                           "rw_mbytes_per_sec": 0,
                                           "r_mbytes_per_sec": 0,
                                           "w_mbytes_per_sec": 0
                                         },
                                         "claimed": true,
                                         "zoned": false,
                                         "supported_io_types": {
                                           "read": true,
                                           "write": true,
                                           "unmap": true,
                                           "write_zeroes": true,
                                           "flush": true,
                                           "reset": true,
                                           "compare": false,
                                           "compare_and_write": false,
                                           "abort": true,
                                           "nvme_admin": true,
                                           "nvme_io": true
                                         },
                                         "driver_specific": {
                                           "nvme": [
                                             {
                                               "pci_address": "0000:1c:00.0",
                                               "trid": {
                                                 "trtype": "PCIe",
                                                 "traddr": "0000:1c:00.0"
                                               },
                                               "ctrlr_data": {
                                                 "cntlid": 0,
                                                 "vendor_id": "0x8086",
                                                 "model_number": "INTEL SSDPF2KE016T1",
                                                 "serial_number": "PHAX2182031J1P9BGN",
                                                 "firmware_revision": "9CV10200",
                                                 "subnqn": "nqn.2022-04.com.intel:PHAX2182031J1P9BGN  ",
                                                 "oacs": {
                                                   "security": 0,
                                                   "format": 1,
                                                   "firmware": 1,
                                                   "ns_manage": 1
                                                 },
                                                 "multi_ctrlr": false,
                                                 "ana_reporting": false
                                               },
                                               "vs": {
                                                 "nvme_version": "1.4"
                                               },
                                               "ns_data": {
                                                 "id": 1,
                                                 "can_share": false
                                               }
                                             }
                                           ],
                                           "mp_policy": "active_passive"
                                         }
                                       },
                                       {
                                         "name": "nvme1n1",
                                         "aliases": [
                                           "01000000-0000-0000-5cd2-e4d2e63e5351"
                                         ],
                                         "product_name": "NVMe disk",
                                         "block_size": 4096,
                                         "num_blocks": 97677846,
                                         "uuid": "01000000-0000-0000-5cd2-e4d2e63e5351",
                                         "md_size": 64,
                                         "md_interleave": false,
                                         "dif_type": 0,
                                         "assigned_rate_limits": {
                                           "rw_ios_per_sec": 0,
                                           "rw_mbytes_per_sec": 0,
                                           "r_mbytes_per_sec": 0,
                                           "w_mbytes_per_sec": 0
                                         },
                                         "claimed": true,
                                         "zoned": false,
                                         "supported_io_types": {
                                           "read": true,
                                           "write": true,
                                           "unmap": true,
                                           "write_zeroes": true,
                                           "flush": true,
                                           "reset": true,
                                           "compare": false,
                                           "compare_and_write": false,
                                           "abort": true,
                                           "nvme_admin": true,
                                           "nvme_io": true
                                         },
                                         "driver_specific": {
                                           "nvme": [
                                             {
                                               "pci_address": "0000:14:00.0",
                                               "trid": {
                                                 "trtype": "PCIe",
                                                 "traddr": "0000:14:00.0"
                                               },
                                               "ctrlr_data": {
                                                 "cntlid": 0,
                                                 "vendor_id": "0x8086",
                                                 "model_number": "INTEL SSDPF21Q400GB",
                                                 "serial_number": "PHAL1131002X400AGN",
                                                 "firmware_revision": "L0310200",
                                                 "subnqn": "nqn.2021-03.com.intel:PHAL1131002X400AGN  ",
                                                 "oacs": {
                                                   "security": 0,
                                                   "format": 1,
                                                   "firmware": 1,
                                                   "ns_manage": 1
                                                 },
                                                 "multi_ctrlr": false,
                                                 "ana_reporting": false
                                               },
                                               "vs": {
                                                 "nvme_version": "1.3"
                                               },
                                               "ns_data": {
                                                 "id": 1,
                                                 "can_share": false
                                               }
                                             }
                                           ],
                                           "mp_policy": "active_passive"
                                         }
                                       },
                                       {
                                         "name": "ftl0",
                                         "aliases": [
                                           "d3c6397c-235b-4be7-887e-df2e7311a688"
                                         ],
                                         "product_name": "FTL disk",
                                         "block_size": 4096,
                                         "num_blocks": 301989888,
                                         "uuid": "d3c6397c-235b-4be7-887e-df2e7311a688",
                                         "assigned_rate_limits": {
                                           "rw_ios_per_sec": 0,
                                           "rw_mbytes_per_sec": 0,
                                           "r_mbytes_per_sec": 0,
                                           "w_mbytes_per_sec": 0
                                         },
                                         "claimed": true,
                                         "zoned": false,
                                         "supported_io_types": {
                                           "read": true,
                                           "write": true,
                                           "unmap": true,
                                           "write_zeroes": true,
                                           "flush": true,
                                           "reset": false,
                                           "compare": false,
                                           "compare_and_write": false,
                                           "abort": false,
                                           "nvme_admin": false,
                                           "nvme_io": false
                                         },
                                         "driver_specific": {
                                           "ftl": {
                                             "base_bdev": "nvme0n1",
                                             "cache": "nvme1n1"
                                           }
                                         }
                                       },
                                       {
                                         "name": "csal_raid0",
                                         "aliases": [
                                           "64fe247a-34e5-47c8-bb8e-7d431e152f71"
                                         ],
                                         "product_name": "Raid Volume",
                                         "block_size": 4096,
                                         "num_blocks": 301989888,
                                         "uuid": "64fe247a-34e5-47c8-bb8e-7d431e152f71",
                                         "assigned_rate_limits": {
                                           "rw_ios_per_sec": 0,
                                           "rw_mbytes_per_sec": 0,
                                           "r_mbytes_per_sec": 0,
                                           "w_mbytes_per_sec": 0
                                         },
                                         "claimed": true,
                                         "zoned": false,
                                         "supported_io_types": {
                                           "read": true,
                                           "write": true,
                                           "unmap": true,
                                           "write_zeroes": true,
                                           "flush": true,
                                           "reset": false,
                                           "compare": false,
                                           "compare_and_write": false,
                                           "abort": false,
                                           "nvme_admin": false,
                                           "nvme_io": false
                                         },
                                         "driver_specific": {
                                           "raid": {
                                             "strip_size_kb": 1024,
                                             "state": 0,
                                             "raid_level": "raid0",
                                             "destruct_called": 0,
                                             "num_base_bdevs": 1,
                                             "num_base_bdevs_discovered": 1,
                                             "base_bdevs_list": [
                                               "ftl0"
                                             ]
                                           }
                                         }
                                       },
                                       {
                                         "name": "bcf05e3d-1f30-446c-90ab-c5f3bc4523e7",
                                         "aliases": [
                                           "csal_lvs/lv01"
                                         ],
                                         "product_name": "Logical Volume",
                                         "block_size": 4096,
                                         "num_blocks": 26214400,
                                         "uuid": "bcf05e3d-1f30-446c-90ab-c5f3bc4523e7",
                                         "assigned_rate_limits": {
                                           "rw_ios_per_sec": 0,
                                           "rw_mbytes_per_sec": 0,
                                           "r_mbytes_per_sec": 0,
                                           "w_mbytes_per_sec": 0
                                         },
                                         "claimed": true,
                                         "zoned": false,
                                         "supported_io_types": {
                                           "read": true,
                                           "write": true,
                                           "unmap": true,
                                           "write_zeroes": true,
                                           "flush": false,
                                           "reset": true,
                                           "compare": false,
                                           "compare_and_write": false,
                                           "abort": false,
                                           "nvme_admin": false,
                                           "nvme_io": false
                                         },
                                         "driver_specific": {
                                           "lvol": {
                                             "lvol_store_uuid": "77049a13-04e2-469c-85ce-014603298d0e",
                                             "base_bdev": "csal_raid0",
                                             "thin_provision": false,
                                             "snapshot": false,
                                             "clone": false
                                           }
                                         }
                                       }
                                     ]

                                     """;

    /// <summary>
    /// Two controllers, each with one entry in ctrlrs, both reporting the same host nqn; host addr
    /// and svcid are empty strings rather than absent, so models must accept empty values there.
    /// Being a public const, the text is copied into any assembly that references it at compile
    /// time, so edits reach those callers only after they are rebuilt.
    /// </summary>
    public const string NvmeControllersJson = """

                                              [
                                                {
                                                  "name": "nvme0",
                                                  "ctrlrs": [
                                                    {
                                                      "state": "enabled",
                                                      "trid": {
                                                        "trtype": "PCIe",
                                                        "traddr": "0000:1c:00.0"
                                                      },
                                                      "cntlid": 0,
                                                      "host": {
                                                        "nqn": "nqn.2014-08.org.nvmexpress:uuid:619b3984-29b3-4f9b-8c1b-5c75a4ea5416",
                                                        "addr": "",
                                                        "svcid": ""
                                                      }
                                                    }
                                                  ]
                                                },
                                                {
                                                  "name": "nvme1",
                                                  "ctrlrs": [
                                                    {
                                                      "state": "enabled",
                                                      "trid": {
                                                        "trtype": "PCIe",
                                                        "traddr": "0000:14:00.0"
                                                      },
                                                      "cntlid": 0,
                                                      "host": {
                                                        "nqn": "nqn.2014-08.org.nvmexpress:uuid:619b3984-29b3-4f9b-8c1b-5c75a4ea5416",
                                                        "addr": "",
                                                        "svcid": ""
                                                      }
                                                    }
                                                  ]
                                                }
                                              ]
                                              
                                              """;

    /// <summary>
    /// Two subsystems: a discovery subsystem with empty listen_addresses and hosts and none of
    /// serial_number, model_number, max_namespaces, the cntlid range or namespaces, so those fields
    /// must be optional when parsing; and an NVMe subsystem that exports one namespace. That
    /// namespace's bdev_name and uuid equal the logical volume's name in BDevsJson, and nguid is
    /// the same uuid uppercased with its dashes removed. Its single listen address is the one in
    /// ListenersJson.
    /// </summary>
    public const string SubsystemsJson = """
                                         [
                                           {
                                             "nqn": "nqn.2014-08.org.nvmexpress.discovery",
                                             "subtype": "Discovery",
                                             "listen_addresses": [],
                                             "allow_any_host": true,
                                             "hosts": []
                                           },
                                           {
                                             "nqn": "nqn.2016-06.io.csal:lv01",
                                             "subtype": "NVMe",
                                             "listen_addresses": [
                                               {
                                                 "transport": "TCP",
                                                 "trtype": "TCP",
                                                 "adrfam": "IPv4",
                                                 "traddr": "10.10.76.12",
                                                 "trsvcid": "4420"
                                               }
                                             ],
                                             "allow_any_host": true,
                                             "hosts": [],
                                             "serial_number": "CSAL00000000000001",
                                             "model_number": "CSAL_Controller1",
                                             "max_namespaces": 32,
                                             "min_cntlid": 1,
                                             "max_cntlid": 65519,
                                             "namespaces": [
                                               {
                                                 "nsid": 1,
                                                 "bdev_name": "bcf05e3d-1f30-446c-90ab-c5f3bc4523e7",
                                                 "name": "bcf05e3d-1f30-446c-90ab-c5f3bc4523e7",
                                                 "nguid": "BCF05E3D1F30446C90ABC5F3BC4523E7",
                                                 "uuid": "bcf05e3d-1f30-446c-90ab-c5f3bc4523e7",
                                                 "anagrpid": 1
                                               }
                                             ]
                                           }
                                         ]
                                         
                                         """;

    /// <summary>
    /// One listener at the address the NVMe subsystem in SubsystemsJson lists, with ana_states for
    /// groups 1 to 32 in order, all optimized; the count of 32 equals that subsystem's
    /// max_namespaces, and the namespace's anagrpid of 1 is among them. GetListenersAsync returns
    /// it for any subsystem argument, including the discovery subsystem, whose own listen_addresses
    /// is empty.
    /// </summary>
    public const string ListenersJson = """

                                        [
                                          {
                                            "address": {
                                              "trtype": "TCP",
                                              "adrfam": "IPv4",
                                              "traddr": "10.10.76.12",
                                              "trsvcid": "4420"
                                            },
                                            "ana_states": [
                                              {
                                                "ana_group": 1,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 2,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 3,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 4,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 5,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 6,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 7,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 8,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 9,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 10,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 11,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 12,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 13,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 14,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 15,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 16,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 17,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 18,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 19,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 20,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 21,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 22,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 23,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 24,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 25,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 26,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 27,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 28,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 29,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 30,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 31,
                                                "ana_state": "optimized"
                                              },
                                              {
                                                "ana_group": 32,
                                                "ana_state": "optimized"
                                              }
                                            ]
                                          }
                                        ]
                                        
                                        """;

    /// <summary>
    /// One store, csal_lvs, on csal_raid0, whose uuid is the lvol_store_uuid in BDevsJson. Worked:
    /// cluster_size 1073741824 is 2^30 bytes; 1151 total minus 1051 free leaves 100 clusters used,
    /// and 100 × 2^30 = 107374182400 bytes, exactly the lv01 size in BDevsJson. The base raid holds
    /// 301989888 × 4096 bytes = 1152 × 2^30, one cluster more than total_data_clusters. Because the
    /// class keeps no state, free_clusters stays at 1051 whatever volumes are created.
    /// </summary>
    public const string LVolStoresJson = """
                                         [
                                           {
                                             "uuid": "77049a13-04e2-469c-85ce-014603298d0e",
                                             "name": "csal_lvs",
                                             "base_bdev": "csal_raid0",
                                             "total_data_clusters": 1151,
                                             "free_clusters": 1051,
                                             "block_size": 4096,
                                             "cluster_size": 1073741824
                                           }
                                         ]
                                         
                                         """;

    /// <summary>
    /// A verbatim @ string, not a raw literal, so no indentation is stripped: the text begins with
    /// a newline, and indenting its lines would add those spaces to the value. It is plain text
    /// holding two whitespace-aligned tables, hugepages per NUMA node (free / total, e.g. 2548 of
    /// 4096 pages at 2048kB) and PCI devices with vendor, device, NUMA node and driver, where '-'
    /// marks empty Device and Block devices cells. Two of its four NVMe addresses appear in no
    /// other sample.
    /// </summary>
    public const string BlockDevicesStat = @"
Hugepages
node     hugesize     free /  total
node0   1048576kB        0 /      0
node0      2048kB     2548 /   4096

Type     BDF             Vendor Device NUMA    Driver           Device     Block devices
NVMe     0000:04:00.0    8086   4140   0       uio_pci_generic  -          -
NVMe     0000:0c:00.0    8086   0b60   0       uio_pci_generic  -          -
NVMe     0000:14:00.0    8086   4140   0       uio_pci_generic  -          -
NVMe     0000:1c:00.0    8086   0b60   0       uio_pci_generic  -          -
";

    /// <summary>
    /// Three controllers with cntlid 1, 2 and 3, all inside the 1 to 65519 cntlid range of the NVMe
    /// subsystem in SubsystemsJson. The first two share hostnqn and hostid and have 2 I/O qpairs
    /// each; the third reports a different hostnqn and hostid with 11. GetSubsystemControllersAsync
    /// returns this same array for every nqn it is given.
    /// </summary>
    public const string SubsystemControllersJson = """
                                                   [
                                                     {
                                                       "cntlid": 1,
                                                       "hostnqn": "nqn.2016-06.sw.ha:ha1",
                                                       "hostid": "e3120efb-2100-4f84-a4f9-87d4baa7e612",
                                                       "num_io_qpairs": 2
                                                     },
                                                     {
                                                       "cntlid": 2,
                                                       "hostnqn": "nqn.2016-06.sw.ha:ha1",
                                                       "hostid": "e3120efb-2100-4f84-a4f9-87d4baa7e612",
                                                       "num_io_qpairs": 2
                                                     },
                                                     {
                                                       "cntlid": 3,
                                                       "hostnqn": "nqn.2014-08.org.nvmexpress:uuid:6e6b66e7-f057-48cd-8624-a4f48d4a237a",
                                                       "hostid": "61856353-c34e-4f49-83c1-d5fdbb97030f",
                                                       "num_io_qpairs": 11
                                                     }
                                                   ]
                                                   """;
    /// <summary>
    /// The transport argument is not inspected and nothing is recorded, so GetTransportsAsync still
    /// lists only TCP after initializing any other type; the empty string is the success value
    /// callers receive.
    /// </summary>
    public Task<string> InitializeTransportAsync(string transport) => Task.FromResult(string.Empty);

    /// <summary>
    /// Unlike the other samples this JSON is an inline literal, not a constant. It lists one TCP
    /// transport. buf_cache_size is 4294967295, 2^32 − 1, above int's maximum of 2147483647, so a
    /// model field for it needs uint, long or wider, or deserialization fails. max_io_size and
    /// io_unit_size are both 131072.
    /// </summary>
    public Task<string> GetTransportsAsync() => Task.FromResult(""" 

                                                                [
                                                                  {
                                                                    "trtype": "TCP",
                                                                    "max_queue_depth": 128,
                                                                    "max_io_qpairs_per_ctrlr": 127,
                                                                    "in_capsule_data_size": 4096,
                                                                    "max_io_size": 131072,
                                                                    "io_unit_size": 131072,
                                                                    "max_aq_depth": 128,
                                                                    "num_shared_buffers": 511,
                                                                    "buf_cache_size": 4294967295,
                                                                    "dif_insert_or_strip": false,
                                                                    "zcopy": false,
                                                                    "c2h_success": true,
                                                                    "sock_priority": 0,
                                                                    "abort_timeout_sec": 1
                                                                  }
                                                                  ]

                                                                """);

    /// <summary>
    /// No file is written and configPath is not checked, so a null or unwritable path still
    /// completes with an empty string, and a test cannot look for the saved file afterwards.
    /// </summary>
    public Task<string> SaveConfigAsync(string configPath) => Task.FromResult(string.Empty);

    /// <summary>
    /// Nothing is read and no getter's output changes, so a configuration loaded here never appears
    /// in later list calls, and a missing file at configPath still succeeds.
    /// </summary>
    public Task<string> LoadConfigAsync(string configPath) => Task.FromResult(string.Empty);

    /// <summary>
    /// Hands back NvmeDisksJson unchanged; callers get the two PCIe controllers from
    /// config[].params, not from a top-level array like the other list methods return.
    /// </summary>
    public Task<string> GetNvmeDevicesAsync() => Task.FromResult(NvmeDisksJson);

    /// <summary>
    /// None of the three arguments is validated and no controller is added: GetNvmeControllersAsync
    /// keeps returning nvme0 and nvme1 whatever is attached, and attaching one of those names again
    /// also succeeds.
    /// </summary>
    public Task<string> AttachNvmeControllerAsync(string controllerName, string nvmeType, string nvmeAddress) => Task.FromResult(string.Empty);

    /// <summary>
    /// Always nvme0 and nvme1 from NvmeControllersJson, each with one enabled PCIe controller,
    /// whatever has been attached or detached before this call.
    /// </summary>
    public Task<string> GetNvmeControllersAsync() => Task.FromResult(NvmeControllersJson);

    /// <summary>
    /// Succeeds for any name, including ones never attached or already detached; the two sample
    /// controllers remain listed afterwards.
    /// </summary>
    public Task<string> DetachNvmeControllerAsync(string controllerName) => Task.FromResult(string.Empty);

    /// <summary>
    /// Returns all five bdevs of every kind in one array, so callers that want only NVMe, FTL, RAID
    /// or logical volumes must filter, e.g. by product_name or by which key appears under
    /// driver_specific.
    /// </summary>
    public Task<string> GetBDevControllersAsync() => Task.FromResult(BDevsJson);

    /// <summary>
    /// Returns an empty string for every name, even nvme0n1 or ftl0 from BDevsJson; an empty string
    /// is not valid JSON, so code that parses this result needs a guard for empty input when run
    /// against this class.
    /// </summary>
    public Task<string> GetBDevByNameAsync(string name) => Task.FromResult(string.Empty);

    /// <summary>
    /// coreMask and timeout are never read: the task is already complete, so even TimeSpan.Zero
    /// cannot time out, and the names are not checked against BDevsJson, where ftl0 stays the only
    /// FTL bdev.
    /// </summary>
    public Task<string> CreateFtlAsync(string name, string baseControllerName, string cacheControllerName, string coreMask, TimeSpan timeout) => Task.FromResult(string.Empty);

    /// <summary>
    /// Succeeds for any name; ftl0 remains in BDevsJson, still the base of csal_raid0, after it is
    /// deleted here.
    /// </summary>
    public Task<string> DeleteFtlAsync(string name) => Task.FromResult(string.Empty);

    /// <summary>
    /// ftlNames is never enumerated, so a lazily built sequence runs none of its side effects and a
    /// null one raises nothing; stripSizeKb, including zero or negative values, and raidLevel
    /// are ignored too.
    /// </summary>
    public Task<string> CreateRaidAsync(string name, long stripSizeKb, string raidLevel, IEnumerable<string> ftlNames) => Task.FromResult(string.Empty);

    /// <summary>
    /// Deleting csal_raid0 here leaves it, the store on top of it and the logical volume in every
    /// later listing.
    /// </summary>
    public Task<string> DeleteRaidAsync(string name) => Task.FromResult(string.Empty);

    /// <summary>
    /// No validation of clusterSizeBytes or clearMethod: zero, negative or non-power-of-two sizes
    /// succeed, and the new store does not appear in GetLVolStoresAsync, which keeps reporting
    /// csal_lvs with its 2^30-byte clusters.
    /// </summary>
    public Task<string> CreateLVolStoreAsync(string raidName, string lvolStoreName, long clusterSizeBytes, string clearMethod) => Task.FromResult(string.Empty);

    /// <summary>
    /// Any name succeeds, including csal_lvs, which GetLVolStoresAsync keeps returning afterwards
    /// along with the logical volume that BDevsJson places in it.
    /// </summary>
    public Task<string> DeleteLVolStoreByNameAsync(string name) => Task.FromResult(string.Empty);

    /// <summary>
    /// Behaves like deleting by name: the uid is not compared with the sample store's uuid, and
    /// nothing a later query returns changes.
    /// </summary>
    public Task<string> DeleteLVolStoreByUidAsync(string uid) => Task.FromResult(string.Empty);

    /// <summary>
    /// Always the single csal_lvs store with 1051 free clusters, so free space never shrinks after
    /// CreateLVolAsync or grows after DeleteLVolAsync.
    /// </summary>
    public Task<string> GetLVolStoresAsync() => Task.FromResult(LVolStoresJson);

    /// <summary>
    /// size is not compared with the store's free space: worked against LVolStoresJson, 1051 free
    /// clusters × 2^30 bytes = 1128502657024 bytes, and a larger request still returns an empty
    /// string. The new volume never appears in BDevsJson.
    /// </summary>
    public Task<string> CreateLVolAsync(string lvolName, long size, string lvStoreName) => Task.FromResult(string.Empty);

    /// <summary>
    /// Succeeds for any name; lv01 stays in BDevsJson and its namespace stays in SubsystemsJson.
    /// </summary>
    public Task<string> DeleteLVolAsync(string name) => Task.FromResult(string.Empty);

    public Task<string> CreateBDevAioAsync(string volumePath, string name)
    {
        throw new NotImplementedException();
    }

    public Task<string> DeleteBDevAioAsync(string name)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// sizeMb is not range-checked, so zero or negative sizes succeed, and the malloc bdev is never
    /// added to BDevsJson, so a test cannot find it afterwards.
    /// </summary>
    public Task<string> CreateBDevMallocAsync(string name, long sizeMb) => Task.FromResult(string.Empty);

    /// <summary>
    /// Any name succeeds, whether or not a malloc bdev by that name was created.
    /// </summary>
    public Task<string> DeleteBDevMallocAsync(string name) => Task.FromResult(string.Empty);

    /// <summary>
    /// serialNumber and modelNumber are neither stored nor validated; GetSubsystemsAsync keeps
    /// reporting only the two sample subsystems with the sample serial and model.
    /// </summary>
    public Task<string> CreateSubsystemAsync(string subsystemNqn, string serialNumber, string modelNumber) => Task.FromResult(string.Empty);

    /// <summary>
    /// Succeeds even for the discovery subsystem's nqn; both sample subsystems remain listed
    /// afterwards.
    /// </summary>
    public Task<string> DeleteSubsystemAsync(string name) => Task.FromResult(string.Empty);

    /// <summary>
    /// Always both sample subsystems, the discovery one first, so code that picks the first entry
    /// gets the one without namespaces.
    /// </summary>
    public Task<string> GetSubsystemsAsync() => Task.FromResult(SubsystemsJson);

    /// <summary>
    /// subsystemNqn is ignored: the discovery subsystem, the sample NVMe subsystem and an unknown
    /// nqn all get the same three controllers.
    /// </summary>
    public Task<string> GetSubsystemControllersAsync(string subsystemNqn) => Task.FromResult(SubsystemControllersJson);

    /// <summary>
    /// lvolName and uuid are not matched against BDevsJson; the sample subsystem keeps its one
    /// namespace, nsid 1, after any call.
    /// </summary>
    public Task<string> AddNamespaceAsync(string subsystemNqn, string lvolName, string uuid) => Task.FromResult(string.Empty);

    /// <summary>
    /// nsid is a string that is never parsed, so non-numeric or out-of-range values succeed, and
    /// nsid 1 stays listed.
    /// </summary>
    public Task<string> RemoveNamespaceAsync(string subsystemNqn, string nsid) => Task.FromResult(string.Empty);

    /// <summary>
    /// port is not range-checked (0, negative or above 65535 all succeed), anaStateType is not
    /// read, and ListenersJson is unchanged, so a test cannot see the listener it added.
    /// </summary>
    public Task<string> AddListenerAsync(string subsystemNqn, string transport, int port, string ip, string anaStateType) => Task.FromResult(string.Empty);

    /// <summary>
    /// Removal of any address succeeds; the sample listener stays in ListenersJson and in the
    /// listen_addresses of SubsystemsJson.
    /// </summary>
    public Task<string> RemoveListenerAsync(string subsystemNqn, string transport, int port, string ip) => Task.FromResult(string.Empty);

    /// <summary>
    /// The subsystem argument is ignored; every nqn, known or not, gets the same single listener
    /// with 32 ANA groups.
    /// </summary>
    public Task<string> GetListenersAsync(string subsystem) => Task.FromResult(ListenersJson);

    /// <summary>
    /// Starts nothing and completes at once; since no state exists, it need not be called before
    /// other methods, and calling it twice changes nothing.
    /// </summary>
    public Task<string> InitializeServiceAsync() => Task.FromResult(string.Empty);

    /// <summary>
    /// Same as InitializeServiceAsync: there is no state to tear down or rebuild, and later queries
    /// return exactly what they did before.
    /// </summary>
    public Task<string> ReinitializeServiceAsync() => Task.FromResult(string.Empty);

    /// <summary>
    /// Returns BlockDevicesStat, the plain-text table rather than JSON, so callers must split it
    /// into lines and columns instead of deserializing it.
    /// </summary>
    public Task<string> GetBlockDevicesStatusAsync() => Task.FromResult(BlockDevicesStat);

    public Task<string> CreateHaHeaderAsync(HaHeaderConfig header)
    {
        throw new NotImplementedException();
    }

    public Task<string> CreateHaDeviceAsync(string haDeviceName, string haHeaderPath)
    {
        throw new NotImplementedException();
    }

    public Task<string> GetHaDeviceAsync(string haDeviceName)
    {
        throw new NotImplementedException();
    }

    public Task<string> DeleteHaDeviceAsync(string haDeviceName)
    {
        throw new NotImplementedException();
    }

    public Task<string> AppendHaNodeAsync(HaNodeConfig haNodeConfig)
    {
        throw new NotImplementedException();
    }

    public Task<string> DeleteHaNodeAsync(string haDeviceName, string nodeId)
    {
        throw new NotImplementedException();
    }

    public Task<string> SetHeartbeatPolicyAsync(string haDeviceName)
    {
        throw new NotImplementedException();
    }

    public Task AddHaPartnerChannelsAsync(HaNodeConfig partnerConfig)
    {
        throw new NotImplementedException();
    }

    public Task RemoveHaPartnerChannelsAsync(HaNodeConfig partnerConfig)
    {
        throw new NotImplementedException();
    }
}
