/*
 * Checks the hardware snapshot against what the shell reports for this Linux machine, and that the
 * CPU part falls back to zeros when the bundled CPU script prints something that is not JSON. The
 * first test compares both the singleton and a freshly created instance with free and lscpu
 * output, then refreshes one. The second overwrites the script in the output folder and restores
 * it in a finally block, so any instance created elsewhere while it is replaced would read the
 * broken script.
 */
using System.Reflection;
using LanroLia.Utils.Linux;

namespace BackEnd.Tests.HardwareManagement
{
    public class HardwareManagementTests
    {
        /// <summary>
        /// Path of the CPU script in a Scripts folder next to the assembly that holds
        /// HardwareManagement; the second test overwrites this very file.
        /// </summary>
        private static readonly string CpuScript = Path.Combine(
            Path.GetDirectoryName(typeof(global::HardwareManagement.HardwareManagement).Assembly.Location), "Scripts", "GetCpuInfo.sh");

        [Fact]
        public async Task HardwareGivesThisMachinesMemoryAndCpus()
        {
            var instance = global::HardwareManagement.HardwareManagement.Instance;
            // Two reads of Instance must give one and the same object.
            Assert.Same(instance, global::HardwareManagement.HardwareManagement.Instance);

            var created = await global::HardwareManagement.HardwareManagement.CreateAsync();
            // Row 2 of free -b is the Mem line and column 2 its total, so Total is compared in
            // bytes.
            var total = decimal.Parse(BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("free -b | awk 'NR==2 {print $2}'"));
            // lscpu -p prints comment lines starting with # and then one line per logical CPU;
            // grep -vc counts the other lines, e.g. 8 on a machine with eight logical CPUs.
            var cpus = int.Parse(BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("lscpu -p=cpu | grep -vc '^#'"));
            // CpuMhz is checked only when /proc/cpuinfo has a cpu MHz line to read it from.
            var mhzKnown = File.Exists("/proc/cpuinfo") && File.ReadLines("/proc/cpuinfo").Any(line => line.StartsWith("cpu MHz"));

            foreach (var hardware in new[] { instance.Hardware, created.Hardware })
            {
                Assert.Equal(total, hardware.Memory.Total);
                // Used and Free change between reads, so they only need to be positive and not
                // above the total.
                Assert.InRange(hardware.Memory.Used, 1, total);
                Assert.InRange(hardware.Memory.Free, 1, total);
                Assert.Equal(cpus, hardware.Processor.CpuNumber);
                if (mhzKnown)
                    Assert.True(hardware.Processor.CpuMhz > 0);
            }

            await created.RefreshAsync();
            Assert.Equal(total, created.Hardware.Memory.Total);
        }

        [Fact]
        public async Task UnparsableCpuOutputGivesZeros()
        {
            var original = File.ReadAllText(CpuScript);
            try
            {
                File.WriteAllText(CpuScript, "#!/bin/bash\necho 'not json'\n");
                var broken = await global::HardwareManagement.HardwareManagement.CreateAsync();
                // Output that is not JSON gives zero for both CPU fields, while memory does not
                // depend on this script and is still filled.
                Assert.Equal(0m, broken.Hardware.Processor.CpuMhz);
                Assert.Equal(0, broken.Hardware.Processor.CpuNumber);
                Assert.True(broken.Hardware.Memory.Total > 0);
            }
            finally
            {
                // Restores the original script even when an assertion above fails.
                File.WriteAllText(CpuScript, original);
            }
        }
    }
}
