/*
 * Reads memory and CPU figures on Linux by running shell commands and parsing their output. Memory
 * comes from the second line of `free -b`, split on whitespace into byte counts. CPU data comes
 * from a script in a Scripts folder beside the assembly; its JSON output is deserialized into
 * lscpu field/data pairs, which are searched for "CPU MHz" and "CPU(s)". Parsing failures are
 * logged at error level, with the stack trace at debug level, and leave default values in the
 * result.
 */
using NLog;
using LanroLia.Utils.Linux;
using LanroLia.Utils.Serialization;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace HardwareManagement
{
    internal class HardwareLinuxInfoProvider : IHardwareProvider
    {
        private readonly ILogger _logger;
        private const string GetCpuCommand = "GetCpuInfo.sh";
        private const string ScriptsFolder = "Scripts";

        public HardwareLinuxInfoProvider()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public MemoryInfo GetMemory()
        {
            // Row 1 is the "Mem:" row after the header; its field 0 is the label, so fields 1 to 3
            // are total, used and free.
            var resultFree =
                BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("free -b").Split(Environment.NewLine)[1]
                    .Split(" ", StringSplitOptions.RemoveEmptyEntries);

            var memory = new MemoryInfo();
            try
            {
                // If a parse fails partway, the fields already set keep their values and the rest
                // stay zero.
                memory.Total = decimal.Parse(resultFree[1]);
                memory.Used = decimal.Parse(resultFree[2]);
                memory.Free = decimal.Parse(resultFree[3]);
            }
            catch (Exception ex)
            {
                _logger.Error("GetMemory failed : " + ex.Message);
                _logger.Debug("GetMemory failed : " + ex.StackTrace);
            }

            return memory;
        }

        public async Task<ProcessorInfo> GetProcessorAsync()
        {
            decimal cpuMhz = default;
            var cpuNumber = 0;

            try
            {
                LscpuInfo lscpuInfo = await GetLsCpuInfoAsync();

                if (lscpuInfo != null)
                {
                    // Parsed with the invariant culture, so a value such as "2600.000" becomes
                    // 2600 after rounding to zero decimals; a missing field gives 0.
                    cpuMhz = Math.Round(decimal.Parse(GetValueFromLsCpuInfo(lscpuInfo, "CPU MHz") ?? "0", CultureInfo.InvariantCulture),
                        0);

                    // Unlike the MHz value, this parse uses the current culture.
                    cpuNumber = int.Parse(GetValueFromLsCpuInfo(lscpuInfo, "CPU(s)") ?? "0");
                }
            }
            catch (Exception e)
            {
                _logger.Error("GetProcessor failed : " + e.Message);
                _logger.Debug("GetProcessor failed : " + e.StackTrace);
            }

            return new ProcessorInfo(cpuMhz, cpuNumber);
        }

        private string GetValueFromLsCpuInfo(LscpuInfo lscpuInfo, string fieldName)
        {
            // lscpu names carry a trailing colon, as in "CPU MHz:", which is trimmed before
            // comparing; two matching fields make SingleOrDefault throw, and GetProcessorAsync
            // catches that.
            return lscpuInfo.Fields.SingleOrDefault(x => x.Name.TrimEnd(':') == fieldName)?.Value;
        }

        private async Task<LscpuInfo> GetLsCpuInfoAsync()
        {
            try
            {
                // A script or deserialization failure returns null, which GetProcessorAsync turns
                // into zero MHz and zero CPUs.
                return (await GetCpuInfoRawAsync()).FromJsonNew<LscpuInfo>();
            }
            catch (Exception e)
            {
                _logger.Error("ParseCpuInfoAsync failed : " + e.Message);
                _logger.Debug("ParseCpuInfoAsync failed : " + e.StackTrace);
                return null;
            }
        }

        private async Task<string> GetCpuInfoRawAsync()
        {
            return (await BashToShellAdapter.ExecuteBashCommandAsync(
                Path.Combine(GetScriptsPath(), GetCpuCommand))).Result;
        }

        private string GetScriptsPath()
        {
            // Resolved from the executing assembly's location, so the script has to sit in a
            // Scripts subfolder next to the binary.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                ScriptsFolder);
        }

        /// <summary>
        /// Maps JSON shaped like {"lscpu":[{"field":"CPU(s):","data":"4"}]}; the defaults keep a
        /// freshly created instance empty rather than null.
        /// </summary>
        [DataContract]
        private class LscpuInfo
        {
            [DataMember(Name = "lscpu")]
            public LsCpuFieldDescriptor[] Fields { get; set; } = Array.Empty<LsCpuFieldDescriptor>();

            [DataContract]
            public class LsCpuFieldDescriptor
            {
                [DataMember(Name = "field")]
                public string Name { get; set; } = string.Empty;

                [DataMember(Name = "data")]
                public string Value { get; set; } = string.Empty;
            }
        }
    }
}
