/*
 * Implements ISpdkProvider by running one Python management script as a separate command for every
 * operation, through the injected command executor. Each public method maps its inputs to a
 * subcommand name plus flag/value pairs and calls ExecutePythonCommandAsync. That method prefixes
 * the script path found under the assembly's directory, runs the command, and parses standard
 * output as JSON into a ResultOutput. A non-zero exit code or a Failed status becomes an
 * InvalidOperationException carrying the error text; otherwise the Result string is returned. HA
 * channel lists are flattened into one raw string argument by GetPartnersChannelsRawParameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CommandExecutor;
using Newtonsoft.Json;
using NLog;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;
using LanroLia.Utils;
using ExecutionStatus = Spdk.Client.Models.ExecutionStatus;

namespace Spdk.Client;

/// <summary>
/// SPDK provider using Python scripts to manage the SPDK
/// </summary>
internal class PythonSpdkProvider : ISpdkProvider
{
    #region Fields

    /// <summary>
    /// These four names build the script location &lt;assembly
    /// directory&gt;/Scripts/SPDK/python/spdk_management.py, assembled in GetPythonScriptsPath and
    /// AppendScriptPath.
    /// </summary>
    private const string ScriptFolder = "Scripts";
    private const string SpdkScriptsFolder = "SPDK";
    private const string PythonScriptFolder = "python";
    private const string PythonScript = "spdk_management.py";

    /// <summary>
    /// Every command goes through this executor; apart from it and the static logger, the provider
    /// keeps no state between calls.
    /// </summary>
    private ICommandExecutor _commandExecutor;
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    #endregion

    #region Constructors

    /// <summary>
    /// The executor is stored as given, so a null one only surfaces as an exception when the first
    /// command runs.
    /// </summary>
    public PythonSpdkProvider(ICommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
    }

    #endregion

    #region ISpdkProvider Members

    public Task<string> InitializeTransportAsync(string transport)
    {
        return ExecutePythonCommandAsync("CreateTransport", "--transport", transport);
    }

    public Task<string> GetTransportsAsync()
    {
        return ExecutePythonCommandAsync("GetTransports");
    }

    public Task<string> SaveConfigAsync(string configPath)
    {
        return ExecutePythonCommandAsync("SaveConfig", "--config-path", configPath);
    }

    /// <summary>
    /// Runs no script and ignores configPath; the returned task is already complete with an empty
    /// string.
    /// </summary>
    public Task<string> LoadConfigAsync(string configPath)
    {
        return Task.FromResult("");
    }

    public Task<string> GetNvmeDevicesAsync()
    {
        return ExecutePythonCommandAsync("GetNvmeDisks");
    }

    public Task<string> AttachNvmeControllerAsync(string controllerName, string nvmeType, string nvmeAddress)
    {
        return ExecutePythonCommandAsync("AttachNvmeController",
            "--name", controllerName,
            "--type", nvmeType,
            "--address", nvmeAddress);
    }

    public Task<string> GetNvmeControllersAsync()
    {
        return ExecutePythonCommandAsync("GetNvmeControllers");
    }

    public Task<string> DetachNvmeControllerAsync(string controllerName)
    {
        return ExecutePythonCommandAsync("DetachNvmeController", "--name", controllerName);
    }

    public Task<string> GetBDevControllersAsync()
    {
        return ExecutePythonCommandAsync("GetBDevControllers");
    }

    public Task<string> GetBDevByNameAsync(string name)
    {
        return ExecutePythonCommandAsync("GetBDevByName", "--name", name);
    }

    public Task<string> CreateFtlAsync(string name, string baseControllerName, string cacheControllerName,
        string coreMask, TimeSpan timeout)
    {
        // The timeout is sent as whole-or-fractional seconds from TotalSeconds, e.g. a two-minute
        // TimeSpan becomes "120".
        return ExecutePythonCommandAsync("CreateFtl",
            "--name", name,
            "--base-controller-name", baseControllerName,
            "--cache-controller-name", cacheControllerName,
            "--core-mask", coreMask,
            "--timeout", timeout.TotalSeconds.ToString());
    }

    public Task<string> DeleteFtlAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteFtl", "--name", name);
    }

    public Task<string> CreateRaidAsync(string name, long stripSizeKb, string raidLevel,
        IEnumerable<string> ftlNames)
    {
        // All names travel as one space-separated argument, e.g. ftl0 and ftl1 give "ftl0 ftl1";
        // an empty sequence yields an empty string.
        var ftlNamesString = string.Join(' ', ftlNames);
        return ExecutePythonCommandAsync("CreateRaid",
            "--name", name,
            "--strip-size_kb", stripSizeKb.ToString(),
            "--raid-level", raidLevel,
            "--ftl-names", ftlNamesString);
    }

    public Task<string> DeleteRaidAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteRaid", "--name", name);
    }

    public Task<string> CreateLVolStoreAsync(string raidName, string lvolStoreName, long clusterSizeBytes,
        string clearMethod)
    {
        return ExecutePythonCommandAsync("CreateLVolStore",
            "--raid-name", raidName,
            "--lvol-store-name", lvolStoreName,
            "--cluster-size", clusterSizeBytes.ToString(),
            "--clear-method", clearMethod);
    }

    public Task<string> DeleteLVolStoreByNameAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteLVolStoreByName", "--name", name);
    }

    public Task<string> DeleteLVolStoreByUidAsync(string uid)
    {
        return ExecutePythonCommandAsync("DeleteLVolStoreByUid", "--uid", uid);
    }

    public Task<string> GetLVolStoresAsync()
    {
        return ExecutePythonCommandAsync("GetLVolStores");
    }

    public Task<string> CreateLVolAsync(string lvolName, long sizeBytes, string lvStoreName)
    {
        // Integer division truncates twice: 1,610,612,736 bytes gives 1536, 5,000,000 bytes gives
        // 4, and anything under 1,048,576 bytes gives 0.
        var sizeMegaBytes = sizeBytes / 1024 / 1024;
        return ExecutePythonCommandAsync("CreateLVol",
            "--lvol-name", lvolName,
            "--sizeMb", sizeMegaBytes.ToString(),
            "--lvstore-name", lvStoreName);
    }

    public Task<string> DeleteLVolAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteLVol", "--name", name);
    }

    public Task<string> CreateBDevAioAsync(string volumePath, string name)
    {
        return ExecutePythonCommandAsync("CreateBDevAio", "--volume-path", volumePath, "--name", name);
    }

    public Task<string> DeleteBDevAioAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteBDevAio", "--name", name);
    }

    public Task<string> CreateBDevMallocAsync(string name, long sizeMb)
    {
        // Unlike CreateLVolAsync, the size is already in megabytes and is passed through without
        // conversion.
        return ExecutePythonCommandAsync("CreateBDevMalloc", "--name", name, "--sizeMb", sizeMb.ToString());
    }

    public Task<string> DeleteBDevMallocAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteBDevMalloc", "--name", name);
    }

    public Task<string> CreateSubsystemAsync(string subsystemNqn, string serialNumber, string modelNumber)
    {
        return ExecutePythonCommandAsync("CreateSubsystem",
            "--subsystem-nqn", subsystemNqn,
            "--serial-number", serialNumber,
            "--model-number", modelNumber);
    }

    public Task<string> DeleteSubsystemAsync(string name)
    {
        return ExecutePythonCommandAsync("DeleteSubsystem", "--name", name);
    }

    public Task<string> GetSubsystemsAsync()
    {
        return ExecutePythonCommandAsync("GetSubsystems");
    }

    public Task<string> GetSubsystemControllersAsync(string subsystemNqn)
    {
        return ExecutePythonCommandAsync("GetSubsystemControllers", "--subsystem-nqn", subsystemNqn);
    }

    public Task<string> AddNamespaceAsync(string subsystemNqn, string lvolName, string uuid)
    {
        return ExecutePythonCommandAsync("AddNamespace",
            "--subsystem-nqn", subsystemNqn,
            "--lvol_name", lvolName,
            "--uuid", uuid);
    }

    public Task<string> RemoveNamespaceAsync(string subsystemNqn, string nsid)
    {
        return ExecutePythonCommandAsync("RemoveNamespace", "--subsystem-nqn", subsystemNqn, "--nsid", nsid);
    }

    /// <summary>
    /// The port is sent as decimal text and the ANA state string is passed unchanged under
    /// --ana-state.
    /// </summary>
    public Task<string> AddListenerAsync(string subsystemNqn, string transport, int port, string ip, string anaStateType)
    {
        return ExecutePythonCommandAsync("AddListener",
            "--subsystem-nqn", subsystemNqn,
            "--transport-type", transport,
            "--port", port.ToString(),
            "--ip", ip,
            "--ana-state", anaStateType);
    }

    public Task<string> RemoveListenerAsync(string subsystemNqn, string transport, int port, string ip)
    {
        return ExecutePythonCommandAsync("RemoveListener",
            "--subsystem-nqn", subsystemNqn,
            "--transport-type", transport,
            "--port", port.ToString(),
            "--ip", ip);
    }

    public Task<string> GetListenersAsync(string subsystemName)
    {
        return ExecutePythonCommandAsync("GetListeners", "--subsystem-name", subsystemName);
    }

    public Task<string> InitializeServiceAsync()
    {
        return ExecutePythonCommandAsync("InitializeService");
    }

    public Task<string> ReinitializeServiceAsync()
    {
        return ExecutePythonCommandAsync("ReinitializeService");
    }

    public Task<string> GetBlockDevicesStatusAsync()
    {
        return ExecutePythonCommandAsync("GetBlockDevicesStatus");
    }

    public Task<string> CreateHaHeaderAsync(HaHeaderConfig header)
    {
        // The raw value repeats the "--node_partners_channel" key once per channel, yet the whole
        // text is handed to the script as a single argument.
        var partnersChannelsRaw = GetPartnersChannelsRawParameter(header.HaChannels, "--node_partners_channel");

        return ExecutePythonCommandAsync("CreateHaHeader",
            "--ha-header-path", header.HeaderPath,
            "--device-id", header.DeviceId.ToString(),
            "--device-nqn", header.DeviceNqn,
            "--uuid", header.Uuid,
            "--local-node-id", header.LocalNodeId.ToString(),
            "--local-bdev", header.LocalBdevName,
            "--partners-channels-raw", partnersChannelsRaw);
    }

    public Task<string> CreateHaDeviceAsync(string haDeviceName, string haHeaderPath)
    {
        return ExecutePythonCommandAsync("CreateHaDevice",
            "--ha-device-name", haDeviceName,
            "--ha-header-path", haHeaderPath);
    }

    public Task<string> GetHaDeviceAsync(string haDeviceName)
    {
        return ExecutePythonCommandAsync("GetHaDevice", "--ha-device-name", haDeviceName);
    }

    public Task<string> DeleteHaDeviceAsync(string haDeviceName)
    {
        return ExecutePythonCommandAsync("DeleteHaDevice", "--ha-device-name", haDeviceName);
    }

    public Task<string> AppendHaNodeAsync(HaNodeConfig haNodeConfig)
    {
        // Same formatter as the header, but each channel here is keyed "--partners_channel".
        var partnersChannelsRaw = GetPartnersChannelsRawParameter(haNodeConfig.HaChannels, "--partners_channel");

        return ExecutePythonCommandAsync("AppendHaNode",
            "--ha-device-name", haNodeConfig.LocalHaBdevName,
            "--partner-node-id", haNodeConfig.PartnerNodeId.ToString(),
            "--partners-channels-raw", partnersChannelsRaw);
    }

    public Task<string> DeleteHaNodeAsync(string haDeviceName, string nodeId)
    {
        return ExecutePythonCommandAsync("DeleteHaNode", "--ha-device-name", haDeviceName, "--node-id", nodeId);
    }

    public Task<string> SetHeartbeatPolicyAsync(string haDeviceName)
    {
        return ExecutePythonCommandAsync("SetHeartbeatPolicy", "--ha-device-name", haDeviceName);
    }

    public async Task AddHaPartnerChannelsAsync(HaNodeConfig partnerConfig)
    {
        _logger.Info(
            $"Add HA partner channels. [HaDeviceName: {partnerConfig.LocalHaBdevName}, PartnerId: {partnerConfig.PartnerNodeId}]");

        // Channels go one at a time, each awaited and then followed by a fixed five-second pause,
        // the last one included, so N channels take at least 5N seconds. An empty list only logs.
        // If one channel's command throws, the remaining channels are not attempted.
        foreach (var haChannel in partnerConfig.HaChannels)
        {
            await AddHaPartnerChannelAsync(partnerConfig.LocalHaBdevName, partnerConfig.PartnerNodeId, haChannel);
            await Task.Delay(5000);
        }
    }

    private Task AddHaPartnerChannelAsync(string haDeviceName, int partnerNodeId,
        HaChannelConfig partnerChannelConfig)
    {
        // Wraps the single channel in a list so the shared formatter can be reused with the
        // "--channel" key. The script's Result text is dropped because the method returns a plain
        // Task.
        var partnersChannelsRaw = GetPartnersChannelsRawParameter(new List<HaChannelConfig>
        {
            partnerChannelConfig
        }, "--channel");

        return ExecutePythonCommandAsync("AddHaPartnerChannel",
            "--ha-device-name", haDeviceName,
            "--partner-node-id", partnerNodeId.ToString(),
            "--partner-channel-raw", partnersChannelsRaw);
    }

    public async Task RemoveHaPartnerChannelsAsync(HaNodeConfig partnerConfig)
    {
        _logger.Info(
            $"Remove HA partner channels. [HaDeviceName: {partnerConfig.LocalHaBdevName}, PartnerId: {partnerConfig.PartnerNodeId}]");

        // Mirrors the add path: sequential removal with a five-second pause after each channel,
        // stopping at the first exception.
        foreach (var haChannel in partnerConfig.HaChannels)
        {
            await RemoveHaPartnerChannelAsync(partnerConfig.LocalHaBdevName, partnerConfig.PartnerNodeId, haChannel);
            await Task.Delay(5000);
        }
    }

    private Task<string> RemoveHaPartnerChannelAsync(string haDeviceName, int partnerNodeId,
        HaChannelConfig partnerChannelConfig)
    {
        var partnersChannelsRaw = GetPartnersChannelsRawParameter(new List<HaChannelConfig>
        {
            partnerChannelConfig
        }, "--channel");

        return ExecutePythonCommandAsync("RemoveHaPartnerChannel",
            "--ha-device-name", haDeviceName,
            "--partner-node-id", partnerNodeId.ToString(),
            "--partner-channel-raw", partnersChannelsRaw);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Used by the parameterless ExecutePythonCommandAsync, so the script path and subcommand reach
    /// the executor together as one command string with no separate arguments.
    /// </summary>
    private async Task<string> ExecuteCommandAsync(string command)
    {
        var sw = Stopwatch.StartNew();

        _logger.Info($"Execute command: '{command}'");
        var commandDescriptor = new CommandDescriptor
        {
            Command = command
        };
        
        var result = await _commandExecutor.ExecuteAsync(commandDescriptor);
        // A null result from the executor is treated as an error rather than as empty output.
        if (result is null)
            throw new NullReferenceException("CommandResult is null");

        _logger.Info($"ExitCode: {result.ExitCode} | Out: {result.StdOut} | Error: {result.StdError}");

        // A non-zero exit stops here, before the caller attempts JSON parsing, and the exception
        // message is the standard error text.
        if (result.ExitCode != 0)
        {
            _logger.Error($"Error execute command '{command}': [{result.StdOut}] Message: '{result.StdError}'");
            throw new InvalidOperationException(result.StdError);
        }

        // Elapsed time is logged only for successful runs, because failures throw before this
        // line.
        _logger.Debug($"ExecutePythonCommand execution time: {sw.Elapsed.TotalMilliseconds} ms. Command: '{command}'");
        return result.StdOut;
    }

    /// <summary>
    /// Arguments are passed to the executor as a separate array, not appended to the command
    /// string. They are joined with spaces only for the log line.
    /// </summary>
    private async Task<string> ExecuteCommandAsync(string command, params string[] args)
    {
        var sw = Stopwatch.StartNew();

        _logger.Info($"Execute command: '{command} {StringUtil.JoinFilter(" ", args)}'");
        var commandDescriptor = new CommandDescriptor
        {
            Command = command,
            CommandArguments = args
        };
        
        var result = await _commandExecutor.ExecuteAsync(commandDescriptor);

        if (result is null)
            throw new NullReferenceException("CommandResult is null");

        _logger.Info($"ExitCode: {result.ExitCode} | Out: {result.StdOut} | Error: {result.StdError}");

        if (result.ExitCode != 0)
        {
            _logger.Error($"Error execute command '{command}': [{result.StdOut}] Message: '{result.StdError}'");
            throw new InvalidOperationException(result.StdError);
        }

        _logger.Debug($"ExecutePythonCommand execution time: {sw.Elapsed.TotalMilliseconds} ms. Command: '{command}'");
        return result.StdOut;
    }

    private async Task<string> ExecutePythonCommandAsync(string command)
    {
        var cmd = AppendScriptPath(command) ?? "";
        var output = await ExecuteCommandAsync(cmd);
        _logger.Info(output);

        // Standard output must hold one JSON object with type, status and result fields. Output
        // that deserializes to null is handled just below, while text that is not valid JSON makes
        // JsonConvert throw.
        var result = JsonConvert.DeserializeObject<ResultOutput>(output);

        if (result == null)
        {
            _logger.Error("The Python command finished without the expected result model.");
            throw new InvalidOperationException("The Python command finished without the expected result model.");
        }

        _logger.Info($"{result.Type} | {result.Status} | {result.Result}");

        // Covers failures the script reports itself: the exit code was 0 but status is Failed, and
        // Result holds the message used for the exception.
        if (result.Status.Equals(ExecutionStatus.Failed))
        {
            _logger.Error($"Error execute command '{command}': [{output}] Message: '{result.Result}'");
            throw new InvalidOperationException(result.Result);
        }
        
        return result.Result;
    }
    
    /// <summary>
    /// Entry point for every public method that sends flags. The flag/value pairs go unchanged to
    /// the executor, and error handling matches the parameterless overload.
    /// </summary>
    private async Task<string> ExecutePythonCommandAsync(string command, params string[] arguments)
    {
        var cmd = AppendScriptPath(command) ?? "";
        var output = await ExecuteCommandAsync(cmd, arguments);
        _logger.Info(output);

        var result = JsonConvert.DeserializeObject<ResultOutput>(output);

        if (result is null)
        {
            _logger.Error("The Python command finished without the expected result model.");
            throw new InvalidOperationException("The Python command finished without the expected result model.");
        }

        _logger.Info($"{result.Type} | {result.Status} | {result.Result}");

        // A Failed status reported by the script becomes an exception here even though the process
        // exit code was 0.
        if (result.Status.Equals(Models.ExecutionStatus.Failed))
        {
            _logger.Error($"Error execute command '{command}': [{output}] Message: '{result.Result}'");
            throw new InvalidOperationException(result.Result);
        }
        
        return result.Result;
    }

    private string? AppendScriptPath(string command)
    {
        // The script path and subcommand are joined by one space, e.g.
        // ".../Scripts/SPDK/python/spdk_management.py GetTransports". The script file itself is
        // therefore the command handed to the executor.
        var path = Path.Combine(GetPythonScriptsPath(), PythonScript) + " " + command;

        return path;
    }

    private string? GetPythonScriptsPath()
    {
        // The folder is resolved relative to the executing assembly's file location, not the
        // current working directory.
        var executionAssemblyLocation = Assembly.GetExecutingAssembly().Location;
        var currentPath = Path.GetDirectoryName(executionAssemblyLocation);

        // If no directory can be derived from the location, the call fails with the location in
        // the message instead of building a relative path.
        if (currentPath is null)
        {
            throw new InvalidOperationException("Get python scripts path error: unknown current assembly path. " +
                                                $"[ExecutionAssemblyLocation {executionAssemblyLocation}]");
        }

        var pythonScriptFolder = Path.Combine(currentPath, ScriptFolder, SpdkScriptsFolder, PythonScriptFolder);
        return pythonScriptFolder;
    }

    /// <summary>
    /// Each channel produces key "TYPE TRANSPORT ip port" followed by a space, and the final
    /// trailing space is trimmed. For example, a Heartbeat RDMA channel on port 4420 under
    /// "--channel" gives --channel "HEARTBEAT RDMA", then the Ip text, then 4420 inside the quotes.
    /// An empty channel list returns an empty string.
    /// </summary>
    private string GetPartnersChannelsRawParameter(IEnumerable<HaChannelConfig> channels,
        string partnerChannelParamKey)
    {
        var stringBuilder = new StringBuilder();

        foreach (var partnerChannel in channels)
        {
            // Both conversions throw for enum values they do not handle, so one bad channel aborts
            // the whole call before any command runs.
            var channelType = ConvertChannelType(partnerChannel.Type);
            var transportType = ConvertTransportType(partnerChannel.TransportType);

            var partnerChannelParams = $"{partnerChannelParamKey} \"{channelType} {transportType} " +
                                       $"{partnerChannel.Ip} {partnerChannel.Port}\" ";
            stringBuilder.Append(partnerChannelParams);
        }

        return stringBuilder.ToString().TrimEnd();
    }

    /// <summary>
    /// Only Sync and Heartbeat have text forms, written in upper case for the script; any other
    /// value throws ArgumentOutOfRangeException.
    /// </summary>
    private string ConvertChannelType(Client.ChannelType channelType)
    {
        switch (channelType)
        {
            case Client.ChannelType.Sync:
                return "SYNC";
            case Client.ChannelType.Heartbeat:
                return "HEARTBEAT";
            default:
                throw new ArgumentOutOfRangeException(nameof(channelType), channelType, null);
        }
    }

    /// <summary>
    /// Only TCP and RDMA are mapped, using the same upper-case spelling as the enum names; any
    /// other value throws ArgumentOutOfRangeException.
    /// </summary>
    private string? ConvertTransportType(TransportTypeEnum transportTypeEnum)
    {
        switch (transportTypeEnum)
        {
            case TransportTypeEnum.TCP:
                return "TCP";
            case TransportTypeEnum.RDMA:
                return "RDMA";
            default:
                throw new ArgumentOutOfRangeException(nameof(transportTypeEnum), transportTypeEnum, null);
        }
    }

    #endregion
}
