/*
 * Prints the memory and processor figures held by the shared hardware instance. It then creates a
 * new instance through CreateAsync and prints that instance's free memory next to the first
 * reading.
 */
namespace Examples
{
    /// <summary>J7.1: this machine's memory and CPU figures.</summary>
    internal static class HardwareExample
    {
        public static async Task RunAsync(string[] args)
        {
            var hardware = HardwareManagement.HardwareManagement.Instance.Hardware;
            Console.WriteLine($"Memory total {hardware.Memory.Total} B, used {hardware.Memory.Used} B, free {hardware.Memory.Free} B");
            Console.WriteLine($"CPUs {hardware.Processor.CpuNumber} at {hardware.Processor.CpuMhz} MHz");

            var refreshed = await HardwareManagement.HardwareManagement.CreateAsync();
            Console.WriteLine($"Refreshed: free {refreshed.Hardware.Memory.Free} B");
        }
    }
}
