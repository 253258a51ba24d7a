/*
 * Holds plain settable models for one node's huge page counts, with derived sizes, and for a named
 * NVMe controller with its device.
 */
namespace Spdk.Client.Models
{
    public class HugePages
    {
        public string NodeName { get; set; }

        public long HugePageSizeKb { get; set; }
        public long FreePages { get; set; }

        public long TotalPages { get; set; }

        /// <summary>
        /// Computed on each read as page size times page count, e.g. 2048 KB pages times 512 pages
        /// gives 1048576 KB.
        /// </summary>
        public long TotalSizeKb => HugePageSizeKb * TotalPages;

        public long FreeSizeKb => HugePageSizeKb * FreePages;

    }

    public class NvmeController
    {
        public string Name { get; set; }
        public NvmeDevice Device { get; set; }
    }



}
