/*
 * Minimal contract for any item identified by a settable name.
 */
namespace Spdk.Client.Interfaces
{
    public interface IBDev
    {
        string Name { get; set; }
    }
}
