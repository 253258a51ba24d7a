/*
 * Drives SPDK from .NET. Most methods turn typed arguments into strings, hand them to the
 * PythonSpdkProvider, and parse the JSON text it returns into model types with FromJsonNew. A few
 * operations instead run shell scripts through RunScript, and the HA header file is read and
 * deleted directly. InitializeService stores the scripts directory that RunScript needs, so it
 * must come before CreateNullBDevDevice or DeleteBDev. Several synchronous methods block on async
 * calls with GetAwaiter().GetResult().
 */
using CommandExecutor;
using LanroLia.Utils.Serialization;
using Newtonsoft.Json.Linq;
using Spdk.Client.Interfaces;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;

namespace Spdk.Client;

/// <summary>
/// SPDK client: runs the SPDK management script through PythonSpdkProvider, and the service scripts
/// (ScriptNames) from the ServiceInitParams.ScriptsPath, both with the given command executor.
/// </summary>
public class SpdkClient : ISpdkClient
{
    #region Fields

    private readonly ICommandExecutor _commandExecutor;
    private readonly ISpdkProvider _provider;
    /// <summary>
    /// Empty until InitializeService sets it; while it is empty, Path.Combine returns the bare
    /// script name, and that is what gets run.
    /// </summary>
    private string _scriptsPath = string.Empty;

    #endregion

    #region Constructors

    public SpdkClient(ICommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
        // The provider gets the same executor, so script runs and SPDK calls go through one
        // command runner.
        _provider = new PythonSpdkProvider(commandExecutor);
    }

    #endregion

    #region ISpdkClient Members

    public Task InitializeTransportAsync(TransportTypeEnum transport)
    {
        // The provider receives the enum member's name as the transport.
        return _provider.InitializeTransportAsync(transport.ToString());
    }

    public async Task<IEnumerable<Transport>> GetTransportsAsync()
    {
        return (await _provider.GetTransportsAsync()).FromJsonNew<Transport[]>();
    }

    public void InitializeService(ServiceInitParams initParams)
    {
        _scriptsPath = initParams.ScriptsPath;
        // The path is stored first because RunScript builds this script's full path from it.
        RunScript(ScriptNames.InitServiceBashFile, initParams.ServicePath, initParams.AllocateMemoryInMb.ToString());
    }

    public BDev CreateNullBDevDevice(CreateBDevParams bDevParams)
    {
        RunScript(ScriptNames.CreateBDevNullDeviceBashFile, bDevParams.Name, bDevParams.SizeMb.ToString());
        // Reads the new device back by its requested name; the First in GetBDevAsync throws if the
        // script created nothing under that name.
        return GetBDevAsync(bDevParams.Name).GetAwaiter().GetResult();
    }

    public async Task<BDev> CreateMallocBDevAsync(CreateBDevParams bDevParams)
    {
        // The provider answers with a JSON string holding the created name, and the device is then
        // looked up by that returned name, not the requested one.
        var name = (await _provider.CreateBDevMallocAsync(bDevParams.Name, bDevParams.SizeMb)).FromJsonNew<string>();
        return await GetBDevAsync(name);
    }

    public async Task<BDev> DeleteMallocBDevAsync(string name)
    {
        // The device is read before it is deleted so its details can be returned; an unknown name
        // throws in GetBDevAsync, and then no delete is sent.
        var bDev = await GetBDevAsync(name);
        await _provider.DeleteBDevMallocAsync(name);
        return bDev;
    }

    public IEnumerable<BDev> GetBDevs(Func<BDev, bool> filter)
    {
        // Fetches all bdevs from SPDK and filters them in memory, blocking the caller until the
        // listing arrives.
        return GetBDevControllersAsync().GetAwaiter().GetResult().Where(filter);
    }

    public void DeleteBDev(string bDevName)
    {
        RunScript(ScriptNames.DeleteBDevBashFile, bDevName);
    }

    public Task SaveConfigAsync(string configPath)
    {
        return _provider.SaveConfigAsync(configPath);
    }

    public void LoadConfig(string configPath)
    {
        // Blocks until the provider has loaded the file.
        _provider.LoadConfigAsync(configPath).GetAwaiter().GetResult();
    }

    public async Task<IEnumerable<NvmeDevice>> GetNvmeDevicesAsync()
    {
        // Returns the params of each entry in the initial config, which are the attached NVMe
        // devices.
        return (await GetSpdkInitialConfigAsync()).Config.Select(entry => entry.Params);
    }

    public Task AttachNvmeControllerAsync(string controllerName, ControllerType nvmeType, string nvmeAddress)
    {
        return _provider.AttachNvmeControllerAsync(controllerName, nvmeType.ToString(), nvmeAddress);
    }

    public async Task<IEnumerable<NvmeController>> GetNvmeControllersAsync()
    {
        var controllers = (await _provider.GetNvmeControllersAsync()).FromJsonNew<JArray>();
        // Only the first entry of each controller's ctrlrs array is read for the device address;
        // later entries are ignored.
        return controllers.Select(controller => new NvmeController
        {
            Name = (string)controller["name"],
            Device = controller["ctrlrs"][0]["trid"].ToObject<NvmeDevice>()
        }).ToList();
    }

    public Task DetachNvmeControllerAsync(string controllerName)
    {
        return _provider.DetachNvmeControllerAsync(controllerName);
    }

    public async Task<IEnumerable<BDev>> GetBDevControllersAsync()
    {
        return (await _provider.GetBDevControllersAsync()).FromJsonNew<BDev[]>();
    }

    public Task<BDev> GetBDevByNameAsync(string name)
    {
        return GetBDevAsync(name);
    }

    /// <summary>
    /// Explicit ISpdkClient member that returns a plain Task; it forwards to the typed method, so
    /// interface callers get the same lookup without the result type.
    /// </summary>
    Task ISpdkClient.GetBDevByNameAsync(string name) => GetBDevByNameAsync(name);

    public async Task<FtlCreationResult> CreateFtlAsync(string name, string baseControllerName,
        string cacheControllerName, string coreMask, TimeSpan timeout)
    {
        return (await _provider.CreateFtlAsync(name, baseControllerName, cacheControllerName, coreMask, timeout))
            .FromJsonNew<FtlCreationResult>();
    }

    public Task DeleteFtlAsync(string name)
    {
        return _provider.DeleteFtlAsync(name);
    }

    public Task CreateRaidAsync(string name, long stripSizeKb, RaidLevel raidLevel, IEnumerable<string> ftlNames)
    {
        return _provider.CreateRaidAsync(name, stripSizeKb, raidLevel.ToString(), ftlNames);
    }

    public Task DeleteRaidAsync(string name)
    {
        return _provider.DeleteRaidAsync(name);
    }

    public async Task<LVolStoreCreationResult> CreateLVolStoreAsync(string raidName, string lvolStoreName,
        long clusterSizeBytes, LVStoreClearMethod clearMethod)
    {
        var uid = await _provider.CreateLVolStoreAsync(raidName, lvolStoreName, clusterSizeBytes, clearMethod.ToString());
        // The new store's uid comes back as a JSON string, is unwrapped to a plain string, and is
        // then placed in the result.
        return new LVolStoreCreationResult(uid.FromJsonNew<string>());
    }

    public Task DeleteLVolStoreByNameAsync(string name)
    {
        return _provider.DeleteLVolStoreByNameAsync(name);
    }

    public Task DeleteLVolStoreByUidAsync(string uid)
    {
        return _provider.DeleteLVolStoreByUidAsync(uid);
    }

    public async Task<IReadOnlyCollection<LVolStore>> GetLVolStoresAsync()
    {
        return (await _provider.GetLVolStoresAsync()).FromJsonNew<LVolStore[]>();
    }

    public async Task<LVolCreationResult> CreateLVolAsync(string lvolName, long sizeBytes, string lvStoreName)
    {
        var uid = await _provider.CreateLVolAsync(lvolName, sizeBytes, lvStoreName);
        return new LVolCreationResult(uid.FromJsonNew<string>());
    }

    public Task DeleteLVolAsync(string name)
    {
        return _provider.DeleteLVolAsync(name);
    }

    public Task CreateBDevAioAsync(string volumePath, string name)
    {
        return _provider.CreateBDevAioAsync(volumePath, name);
    }

    public Task DeleteBDevAioAsync(string name)
    {
        return _provider.DeleteBDevAioAsync(name);
    }

    public Task CreateSubsystemAsync(string subsystemNqn, string serialNumber, string modelNumber)
    {
        return _provider.CreateSubsystemAsync(subsystemNqn, serialNumber, modelNumber);
    }

    public Task DeleteSubsystemAsync(string name)
    {
        return _provider.DeleteSubsystemAsync(name);
    }

    public async Task<IEnumerable<Subsystem>> GetSubsystemsAsync()
    {
        return (await _provider.GetSubsystemsAsync()).FromJsonNew<Subsystem[]>();
    }

    public async Task<IEnumerable<SubsystemController>> GetSubsystemControllerAsync(string subsystemNqn)
    {
        return (await _provider.GetSubsystemControllersAsync(subsystemNqn)).FromJsonNew<SubsystemController[]>();
    }

    public Task AddNamespaceAsync(string subsystemNqn, string lvolName, string uuid)
    {
        return _provider.AddNamespaceAsync(subsystemNqn, lvolName, uuid);
    }

    public Task RemoveNamespaceAsync(string subsystemNqn, string nsid)
    {
        return _provider.RemoveNamespaceAsync(subsystemNqn, nsid);
    }

    public Task AddListenerAsync(string subsystemNqn, TransportTypeEnum transport, int port, string ip,
        AnaStateType anaStateType)
    {
        return _provider.AddListenerAsync(subsystemNqn, transport.ToString(), port, ip, anaStateType.ToString());
    }

    public Task RemoveListenerAsync(string subsystemNqn, TransportTypeEnum transport, int port, string ip)
    {
        return _provider.RemoveListenerAsync(subsystemNqn, transport.ToString(), port, ip);
    }

    public async Task<SubsystemListener> GetListenersAsync(string subsystemName)
    {
        // Returns only the subsystem's first listener, or the type's default value when the list
        // is empty.
        return (await _provider.GetListenersAsync(subsystemName)).FromJsonNew<SubsystemListener[]>().FirstOrDefault();
    }

    public Task InitializeServiceAsync()
    {
        return _provider.InitializeServiceAsync();
    }

    public Task ReinitializeServiceAsync()
    {
        return _provider.ReinitializeServiceAsync();
    }

    public async Task<HugePages> GetHugePages()
    {
        // Parses the text status report rather than JSON. Example: the row "node0 2048kB 1000 /
        // 1024" splits into five cells, and cell 3 is the slash. The row becomes size 2048, free
        // 1000 and total 1024. When several nodes are listed, the one with the most total pages
        // wins.
        var status = await _provider.GetBlockDevicesStatusAsync();

        // The Hugepages table: a title line, a header line, then one "node size free / total" row per line.
        return status.Split('\n')
            .SkipWhile(line => line.Trim() != "Hugepages").Skip(2)
            .TakeWhile(line => line.Trim().Length > 0)
            .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Select(cells => new HugePages
            {
                NodeName = cells[0],
                HugePageSizeKb = long.Parse(cells[1].Replace("kB", "")),
                FreePages = long.Parse(cells[2]),
                TotalPages = long.Parse(cells[4])
            })
            .MaxBy(hugePages => hugePages.TotalPages);
    }

    public async Task<SpdkInitialConfig> GetSpdkInitialConfigAsync()
    {
        // The initial config comes from the provider's NVMe device query, not from a config file.
        return (await _provider.GetNvmeDevicesAsync()).FromJsonNew<SpdkInitialConfig>();
    }

    public Task CreateHaHeaderAsync(HaHeaderConfig header)
    {
        return _provider.CreateHaHeaderAsync(header);
    }

    public Task CreateHaDeviceAsync(string haDeviceName, string haHeaderPath)
    {
        return _provider.CreateHaDeviceAsync(haDeviceName, haHeaderPath);
    }

    public async Task<HaBDev> GetHaDeviceAsync(string haDeviceName)
    {
        return (await _provider.GetHaDeviceAsync(haDeviceName)).FromJsonNew<HaBDev>();
    }

    public Task DeleteHaDeviceAsync(string haDeviceName)
    {
        return _provider.DeleteHaDeviceAsync(haDeviceName);
    }

    public async Task<HaHeader> GetHaHeaderAsync(string headerPath)
    {
        // Reads and parses the header file directly from disk, not through the provider; a missing
        // file throws from File.ReadAllTextAsync.
        return (await File.ReadAllTextAsync(headerPath)).FromJsonNew<HaHeader>();
    }

    public void RemoveHaHeader(string headerPath)
    {
        // File.Delete does not throw when the file does not exist, so a second removal does
        // nothing.
        File.Delete(headerPath);
    }

    public Task AppendHaNodeAsync(HaNodeConfig haNodeConfig)
    {
        return _provider.AppendHaNodeAsync(haNodeConfig);
    }

    public Task DeleteHaNodeAsync(string haDeviceName, string nodeId)
    {
        return _provider.DeleteHaNodeAsync(haDeviceName, nodeId);
    }

    public Task SetHeartbeatPolicyAsync(string haDeviceName)
    {
        return _provider.SetHeartbeatPolicyAsync(haDeviceName);
    }

    public Task AddHaPartnerChannelAsync(HaNodeConfig partnerConfig)
    {
        return _provider.AddHaPartnerChannelsAsync(partnerConfig);
    }

    public Task RemoveHaPartnerChannelAsync(HaNodeConfig partnerConfig)
    {
        return _provider.RemoveHaPartnerChannelsAsync(partnerConfig);
    }

    #endregion

    #region Private Methods

    private async Task<BDev> GetBDevAsync(string name)
    {
        // The provider returns an array even for one name; First throws InvalidOperationException
        // when that array is empty.
        return (await _provider.GetBDevByNameAsync(name)).FromJsonNew<BDev[]>().First();
    }

    private void RunScript(string scriptName, params string[] arguments)
    {
        // Blocks on the executor so the script finishes before the caller continues.
        var result = _commandExecutor.ExecuteAsync(new CommandDescriptor
        {
            Command = Path.Combine(_scriptsPath, scriptName),
            CommandArguments = arguments
        }).GetAwaiter().GetResult();

        // A non-zero exit turns standard error into the exception message; standard output is
        // ignored on both paths.
        if (result.ExitCode != 0)
            throw new InvalidOperationException(result.StdError);
    }

    #endregion
}
