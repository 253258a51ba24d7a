/*
 * NVMe controller kinds for attaching controllers; no JSON converter is applied.
 */
namespace Spdk.Client.Models.Enums
{
    public enum ControllerType
    {
        RDMA,
        PCIE
    }
}
