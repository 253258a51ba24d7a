#!/usr/bin/env python3
"""STAND-IN for the SPDK management script (Scripts/SPDK/python/spdk_management.py beside SpdkClient.dll).

SPDK's target can't run here. This small replacement takes every command PythonSpdkProvider sends, with
the arguments it sends, and keeps the service, transports, bdevs, lvol stores, NVMe controllers, NVMe-oF
subsystems and HA devices in spdk_state.json beside it. It prints {"type", "status", "result"}: "Completed"
with the SPDK-shaped JSON text of the result (plain text for GetBlockDevicesStatus), or "Failed" with a
message (unknown name or command, service not started, no space...). GetNvmeDisks and
GetBlockDevicesStatus read this machine's PCI devices and hugepages from /sys. An RDMA controller attaches
to the stand-in's own subsystems listening at the address. With --fail-exit first (the Scripts/SPDK/*.sh
stand-ins), a failure prints its message to stderr and exits 1.
"""
import glob
import json
import math
import os
import sys
import uuid

STATE_FILE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "spdk_state.json")
NO_SERVICE_NEEDED = ("InitializeService", "ReinitializeService", "GetNvmeDisks", "GetBlockDevicesStatus")
RAID_LEVELS = {"Raid_0": "raid0", "Concat": "concat"}
CLEAR_METHODS = {"None": "none", "Unmap": "unmap", "WriteZeroes": "write_zeroes"}
ANA_STATES = {"Optimized": "optimized", "NonOptimized": "non_optimized", "Inaccessible": "inaccessible"}
MB = 1024 * 1024


class Failed(Exception):
    pass


class Text(str):
    """A result printed as it is, not as JSON."""


def empty_state(service=None):
    return {"service": service, "transports": [], "bdevs": [], "lvol_stores": [], "controllers": [],
            "subsystems": [], "ha_devices": []}


def parse_options(tokens):
    """--key value... pairs; a key may take several values and come several times (its values add up)."""
    options, key = {}, None
    for token in tokens:
        if token.startswith("--"):
            key = token[2:].replace("-", "_")
            options.setdefault(key, [])
        elif key:
            options[key].append(token)
    return options


def arg(options, key, required=True):
    values = options.get(key) or []
    if required and not values:
        raise Failed(f"Missing argument --{key}")
    return " ".join(values)


def find(items, key, value, what):
    for item in items:
        if str(item[key]) == str(value):
            return item
    raise Failed(f"{what} {value} not found")


def find_bdev(state, name):
    for bdev in state["bdevs"]:
        if name == bdev["name"] or name in bdev["aliases"]:
            return bdev
    raise Failed(f"bdev {name} not found")


def add_bdev(state, name, product, block_size, num_blocks, driver_specific, bases=(), uid=None):
    if any(name == b["name"] or name in b["aliases"] for b in state["bdevs"]):
        raise Failed(f"bdev {name} already exists")
    for base in bases:
        claim(find_bdev(state, base), True)
    uid = uid or str(uuid.uuid4())
    bdev = {"name": name, "aliases": [] if uid == name else [uid], "product_name": product,
            "block_size": block_size, "num_blocks": num_blocks, "uuid": uid, "claimed": False,
            "driver_specific": driver_specific, "_bases": list(bases)}
    state["bdevs"].append(bdev)
    return bdev


def claim(bdev, claimed):
    if claimed and bdev["claimed"]:
        raise Failed(f"bdev {bdev['name']} is already claimed")
    bdev["claimed"] = claimed


def remove_bdev(state, name, product=None):
    bdev = find_bdev(state, name)
    if product and bdev["product_name"] != product:
        raise Failed(f"bdev {name} is not a {product}")
    if bdev["claimed"]:
        raise Failed(f"bdev {name} is claimed")
    for base in bdev["_bases"]:
        claim(find_bdev(state, base), False)
    if "lvol" in bdev["driver_specific"]:
        store = find(state["lvol_stores"], "uuid", bdev["driver_specific"]["lvol"]["lvol_store_uuid"], "lvol store")
        store["free_clusters"] += bdev["_clusters"]
    state["bdevs"].remove(bdev)
    return True


def channels(raw_channels, first_id=1):
    """Each raw channel is "TYPE TRANSPORT IP PORT", as PythonSpdkProvider quotes it."""
    result = []
    for number, raw in enumerate(raw_channels, first_id):
        kind, transport, ip, port = raw.split()
        result.append({"channel_id": number, "type": kind, "transport": transport, "ip_address": ip,
                       "socket": int(port)})
    return result


def read_sys(path, default=""):
    try:
        with open(path) as f:
            return f.read().strip()
    except OSError:
        return default


def nvme_pci_addresses():
    return sorted(os.path.basename(os.path.dirname(p)) for p in glob.glob("/sys/bus/pci/devices/*/class")
                  if read_sys(p).startswith("0x0108"))


# Service and configuration

def cmd_InitializeService(state, o):
    state["service"] = {"running": True, "service_path": arg(o, "service_path", False),
                        "memory_mb": arg(o, "memory_mb", False)}
    return True


def cmd_ReinitializeService(state, o):
    service = state["service"] or {"running": True}
    state.clear()
    state.update(empty_state(service))
    return True


def cmd_SaveConfig(state, o):
    with open(arg(o, "config_path"), "w") as f:
        json.dump(public(state), f, indent=2)
    return True


def cmd_GetNvmeDisks(state, o):
    return {"subsystem": "bdev", "config": [
        {"method": "bdev_nvme_attach_controller", "params": {"trtype": "PCIe", "name": f"Nvme{i}", "traddr": a}}
        for i, a in enumerate(nvme_pci_addresses())]}


def cmd_GetBlockDevicesStatus(state, o):
    lines = ["Hugepages", "node     hugesize     free /  total"]
    for folder in sorted(glob.glob("/sys/devices/system/node/node*/hugepages/hugepages-*")):
        node = folder.split("/")[-3]
        size = folder.rsplit("-", 1)[1]
        lines.append(f"{node:<6} {size:>11} {read_sys(folder + '/free_hugepages', '0'):>8} / "
                     f"{read_sys(folder + '/nr_hugepages', '0'):>6}")
    lines += ["", "Type     BDF             Vendor Device NUMA    Driver           Device     Block devices"]
    for address in nvme_pci_addresses():
        device = f"/sys/bus/pci/devices/{address}"
        driver = os.path.basename(os.path.realpath(device + "/driver")) if os.path.exists(device + "/driver") else "-"
        lines.append(f"NVMe     {address}    {read_sys(device + '/vendor')[2:]}   {read_sys(device + '/device')[2:]}   "
                     f"{read_sys(device + '/numa_node', '-'):<7} {driver:<16} -          -")
    return Text("\n".join(lines) + "\n")


# Transports

def cmd_CreateTransport(state, o):
    transport = arg(o, "transport")
    if transport not in ("TCP", "RDMA"):
        raise Failed(f"Unknown transport {transport}")
    if any(t["trtype"] == transport for t in state["transports"]):
        raise Failed(f"Transport type {transport} already exists")
    state["transports"].append({"trtype": transport, "max_queue_depth": 128, "io_unit_size": 131072})
    return True


def cmd_GetTransports(state, o):
    return state["transports"]


# NVMe controllers

def cmd_AttachNvmeController(state, o):
    name, kind, address = arg(o, "name"), arg(o, "type"), arg(o, "address")
    if any(c["name"] == name for c in state["controllers"]):
        raise Failed(f"Controller {name} already exists")
    if kind == "PCIE":
        trtype = "PCIe"
        if address not in nvme_pci_addresses():
            raise Failed(f"No NVMe device at {address}")
        sizes = [(512, int(read_sys(p + "/size", "0")))
                 for p in sorted(glob.glob(f"/sys/bus/pci/devices/{address}/nvme/nvme*/nvme*n*"))]
        subsystems = []
    elif kind == "RDMA":
        trtype = "RDMA"
        subsystems = [s for s in state["subsystems"]
                      if any(l["trtype"] == "RDMA" and l["traddr"] == address for l in s["listen_addresses"])]
        if not subsystems:
            raise Failed(f"No NVMe-oF subsystem listens on RDMA {address}")
        sizes = [(b["block_size"], b["num_blocks"]) for s in subsystems
                 for b in (find_bdev(state, n["bdev_name"]) for n in s["namespaces"])]
    else:
        raise Failed(f"Unknown controller type {kind}")
    trid = {"trtype": trtype, "traddr": address}
    names = [add_bdev(state, f"{name}n{i}", "NVMe disk", block_size, blocks, {"nvme": [{"trid": trid}]})["name"]
             for i, (block_size, blocks) in enumerate(sizes, 1)]
    host_nqn = "nqn.2014-08.org.nvmexpress:uuid:" + str(uuid.uuid5(uuid.NAMESPACE_DNS, os.uname().nodename))
    for subsystem in subsystems:
        subsystem["_controllers"].append({"cntlid": len(subsystem["_controllers"]) + 1, "hostnqn": host_nqn,
                                          "num_io_qpairs": os.cpu_count(), "_controller": name})
    state["controllers"].append({"name": name, "ctrlrs": [{"state": "enabled", "trid": trid, "cntlid": 0}],
                                 "_bdevs": names})
    return names


def cmd_GetNvmeControllers(state, o):
    return state["controllers"]


def cmd_DetachNvmeController(state, o):
    controller = find(state["controllers"], "name", arg(o, "name"), "Controller")
    for name in controller["_bdevs"]:
        remove_bdev(state, name)
    for subsystem in state["subsystems"]:
        subsystem["_controllers"] = [c for c in subsystem["_controllers"] if c["_controller"] != controller["name"]]
    state["controllers"].remove(controller)
    return True


# Bdevs

def cmd_GetBDevControllers(state, o):
    return state["bdevs"]


def cmd_GetBDevByName(state, o):
    return [find_bdev(state, arg(o, "name"))]


def cmd_CreateBDevMalloc(state, o):
    size_mb = int(arg(o, "sizeMb"))
    return add_bdev(state, arg(o, "name"), "Malloc disk", 512, size_mb * MB // 512, {})["name"]


def cmd_DeleteBDevMalloc(state, o):
    return remove_bdev(state, arg(o, "name"), "Malloc disk")


def cmd_CreateBDevNull(state, o):
    size_mb = int(arg(o, "sizeMb"))
    return add_bdev(state, arg(o, "name"), "Null disk", 512, size_mb * MB // 512, {})["name"]


def cmd_DeleteBDev(state, o):
    return remove_bdev(state, arg(o, "name"))


def cmd_CreateBDevAio(state, o):
    path = arg(o, "volume_path")
    if not os.path.isfile(path):
        raise Failed(f"No file {path}")
    return add_bdev(state, arg(o, "name"), "AIO disk", 512, os.path.getsize(path) // 512,
                    {"aio": {"filename": path}})["name"]


def cmd_DeleteBDevAio(state, o):
    return remove_bdev(state, arg(o, "name"), "AIO disk")


# FTL, RAID, lvol stores and lvols

def cmd_CreateFtl(state, o):
    base, cache = find_bdev(state, arg(o, "base_controller_name")), find_bdev(state, arg(o, "cache_controller_name"))
    bdev = add_bdev(state, arg(o, "name"), "FTL disk", base["block_size"], base["num_blocks"],
                    {"ftl": {"base_bdev": base["name"], "cache": cache["name"]}}, (base["name"], cache["name"]))
    return {"name": bdev["name"], "uuid": bdev["uuid"]}


def cmd_DeleteFtl(state, o):
    return remove_bdev(state, arg(o, "name"), "FTL disk")


def cmd_CreateRaid(state, o):
    level = RAID_LEVELS.get(arg(o, "raid_level"))
    if level is None:
        raise Failed(f"Unknown raid level {arg(o, 'raid_level')}")
    bases = [find_bdev(state, name) for name in o.get("ftl_names", [])]
    if not bases:
        raise Failed("No base bdevs")
    blocks = min(b["num_blocks"] for b in bases) * len(bases) if level == "raid0" else sum(b["num_blocks"] for b in bases)
    names = [b["name"] for b in bases]
    add_bdev(state, arg(o, "name"), "Raid Volume", bases[0]["block_size"], blocks,
             {"raid": {"strip_size_kb": int(arg(o, "strip_size_kb")), "raid_level": level,
                       "num_base_bdevs": len(names), "base_bdevs_list": names}}, names)
    return True


def cmd_DeleteRaid(state, o):
    return remove_bdev(state, arg(o, "name"), "Raid Volume")


def cmd_CreateLVolStore(state, o):
    base, name, cluster_size = find_bdev(state, arg(o, "raid_name")), arg(o, "lvol_store_name"), int(arg(o, "cluster_size"))
    if arg(o, "clear_method") not in CLEAR_METHODS:
        raise Failed(f"Unknown clear method {arg(o, 'clear_method')}")
    if any(s["name"] == name for s in state["lvol_stores"]):
        raise Failed(f"lvol store {name} already exists")
    if cluster_size <= 0:
        raise Failed(f"Wrong cluster size {cluster_size}")
    claim(base, True)
    clusters = max(base["block_size"] * base["num_blocks"] // cluster_size - 1, 0)  # one cluster for metadata
    store = {"uuid": str(uuid.uuid4()), "name": name, "base_bdev": base["name"], "total_data_clusters": clusters,
             "free_clusters": clusters, "block_size": base["block_size"], "cluster_size": cluster_size}
    state["lvol_stores"].append(store)
    return store["uuid"]


def delete_lvol_store(state, store):
    lvols = [b for b in state["bdevs"] if b["driver_specific"].get("lvol", {}).get("lvol_store_uuid") == store["uuid"]]
    for lvol in lvols:
        remove_bdev(state, lvol["name"])
    claim(find_bdev(state, store["base_bdev"]), False)
    state["lvol_stores"].remove(store)
    return True


def cmd_DeleteLVolStoreByName(state, o):
    return delete_lvol_store(state, find(state["lvol_stores"], "name", arg(o, "name"), "lvol store"))


def cmd_DeleteLVolStoreByUid(state, o):
    return delete_lvol_store(state, find(state["lvol_stores"], "uuid", arg(o, "uid"), "lvol store"))


def cmd_GetLVolStores(state, o):
    return state["lvol_stores"]


def cmd_CreateLVol(state, o):
    store = find(state["lvol_stores"], "name", arg(o, "lvstore_name"), "lvol store")
    clusters = math.ceil(int(arg(o, "sizeMb")) * MB / store["cluster_size"])
    if clusters > store["free_clusters"]:
        raise Failed(f"No space in lvol store {store['name']}: {clusters} clusters asked, {store['free_clusters']} free")
    uid = str(uuid.uuid4())
    bdev = add_bdev(state, uid, "Logical Volume", store["block_size"],
                    clusters * store["cluster_size"] // store["block_size"],
                    {"lvol": {"lvol_store_uuid": store["uuid"], "base_bdev": store["base_bdev"]}}, uid=uid)
    bdev["aliases"] = [f"{store['name']}/{arg(o, 'lvol_name')}"]
    bdev["_clusters"] = clusters
    store["free_clusters"] -= clusters
    return uid


def cmd_DeleteLVol(state, o):
    return remove_bdev(state, arg(o, "name"), "Logical Volume")


# NVMe-oF subsystems

def subsystem(state, o, key="subsystem_nqn"):
    return find(state["subsystems"], "nqn", arg(o, key), "Subsystem")


def cmd_CreateSubsystem(state, o):
    nqn = arg(o, "subsystem_nqn")
    if any(s["nqn"] == nqn for s in state["subsystems"]):
        raise Failed(f"Subsystem {nqn} already exists")
    state["subsystems"].append({"nqn": nqn, "subtype": "NVMe", "listen_addresses": [], "allow_any_host": True,
                                "hosts": [], "serial_number": arg(o, "serial_number"),
                                "model_number": arg(o, "model_number"), "max_namespaces": 32, "namespaces": [],
                                "_controllers": []})
    return True


def cmd_DeleteSubsystem(state, o):
    state["subsystems"].remove(subsystem(state, o, "name"))
    return True


def cmd_GetSubsystems(state, o):
    return state["subsystems"]


def cmd_GetSubsystemControllers(state, o):
    return subsystem(state, o)["_controllers"]


def cmd_AddNamespace(state, o):
    target, bdev = subsystem(state, o), find_bdev(state, arg(o, "lvol_name"))
    nsid = max([n["nsid"] for n in target["namespaces"]], default=0) + 1
    uid = arg(o, "uuid", False) or bdev["uuid"]
    target["namespaces"].append({"nsid": nsid, "bdev_name": bdev["name"], "name": bdev["name"],
                                 "nguid": uid.replace("-", "").upper(), "uuid": uid, "anagrpid": nsid})
    return nsid


def cmd_RemoveNamespace(state, o):
    target = subsystem(state, o)
    target["namespaces"].remove(find(target["namespaces"], "nsid", arg(o, "nsid"), "Namespace"))
    return True


def listener_of(target, o):
    for listener in target["listen_addresses"]:
        if (listener["trtype"], listener["traddr"], listener["trsvcid"]) == (arg(o, "transport_type"), arg(o, "ip"), arg(o, "port")):
            return listener
    return None


def cmd_AddListener(state, o):
    target, transport, ana_state = subsystem(state, o), arg(o, "transport_type"), ANA_STATES.get(arg(o, "ana_state"))
    if not any(t["trtype"] == transport for t in state["transports"]):
        raise Failed(f"Transport {transport} is not initialized")
    if ana_state is None or listener_of(target, o):
        raise Failed(f"Listener {transport} {arg(o, 'ip')}:{arg(o, 'port')} can't be added ({arg(o, 'ana_state')})")
    ip = arg(o, "ip")
    target["listen_addresses"].append({"transport": transport, "trtype": transport,
                                       "adrfam": "IPv6" if ":" in ip else "IPv4", "traddr": ip,
                                       "trsvcid": arg(o, "port"), "_ana_state": ana_state})
    return True


def cmd_RemoveListener(state, o):
    target = subsystem(state, o)
    listener = listener_of(target, o)
    if listener is None:
        raise Failed(f"Listener {arg(o, 'transport_type')} {arg(o, 'ip')}:{arg(o, 'port')} not found")
    target["listen_addresses"].remove(listener)
    return True


def cmd_GetListeners(state, o):
    target = subsystem(state, o, "subsystem_name")
    return [{"address": {k: l[k] for k in ("trtype", "adrfam", "traddr", "trsvcid")},
             "ana_states": [{"ana_group": g, "ana_state": l["_ana_state"]} for g in range(1, target["max_namespaces"] + 1)]}
            for l in target["listen_addresses"]]


# High availability

def cmd_CreateHaHeader(state, o):
    local_bdev = find_bdev(state, arg(o, "local_bdev"))["name"]
    header = {"ha_device": {"id": int(arg(o, "device_id")), "dedicated_core": os.cpu_count() - 1,
                            "nqn": arg(o, "device_nqn"), "uuid": arg(o, "uuid"),
                            "leader_election": {"election_type": "NO_ELECTION"},
                            "local_node": {"id": int(arg(o, "local_node_id")), "data_replica": local_bdev,
                                           "channels": channels(o.get("node_partners_channel", []))}}}
    with open(arg(o, "ha_header_path"), "w") as f:
        json.dump(header, f, indent=2)
    return True


def ha_device(state, o):
    return find(state["ha_devices"], "name", arg(o, "ha_device_name"), "HA device")


def cmd_CreateHaDevice(state, o):
    name, path = arg(o, "ha_device_name"), arg(o, "ha_header_path")
    if any(d["name"] == name for d in state["ha_devices"]):
        raise Failed(f"HA device {name} already exists")
    if not os.path.isfile(path):
        raise Failed(f"No HA header {path}")
    with open(path) as f:
        header = json.load(f)["ha_device"]
    local = header["local_node"]
    state["ha_devices"].append({
        "name": name, "id": header["id"], "nqn": header["nqn"], "uuid": header["uuid"],
        "leader_election": header["leader_election"],
        "local_node": {"id": local["id"], "role": "LEADER", "leader": True, "data_replica": local["data_replica"],
                       "channels": local["channels"], "sync_info": {"syncing": False}, "partners": [],
                       "client_channels": [], "client_connections": [], "failure": "NO_FAILURE"}})
    return True


def cmd_GetHaDevice(state, o):
    return ha_device(state, o)


def cmd_DeleteHaDevice(state, o):
    state["ha_devices"].remove(ha_device(state, o))
    return True


def cmd_AppendHaNode(state, o):
    partners, node_id = ha_device(state, o)["local_node"]["partners"], int(arg(o, "partner_node_id"))
    if any(p["id"] == node_id for p in partners):
        raise Failed(f"HA node {node_id} already exists")
    partners.append({"id": node_id, "role": "REGULAR", "channels": channels(o.get("partners_channel", [])),
                     "sync_info": {"syncing": False}})
    return True


def partner(state, o, key):
    return find(ha_device(state, o)["local_node"]["partners"], "id", arg(o, key), "HA node")


def cmd_DeleteHaNode(state, o):
    ha_device(state, o)["local_node"]["partners"].remove(partner(state, o, "node_id"))
    return True


def cmd_SetHeartbeatPolicy(state, o):
    ha_device(state, o)["leader_election"] = {"election_type": "HEARTBEAT"}
    return True


def cmd_AddHaPartnerChannel(state, o):
    node = partner(state, o, "partner_node_id")
    node["channels"] += channels(o.get("channel", []), max([c["channel_id"] for c in node["channels"]], default=0) + 1)
    return True


def cmd_RemoveHaPartnerChannel(state, o):
    node = partner(state, o, "partner_node_id")
    for wanted in channels(o.get("channel", [])):
        same = [c for c in node["channels"] if all(c[k] == wanted[k] for k in ("type", "transport", "ip_address", "socket"))]
        if not same:
            raise Failed(f"HA channel {wanted['ip_address']}:{wanted['socket']} not found")
        node["channels"].remove(same[0])
    return True


def public(value):
    """The state without the stand-in's own bookkeeping (keys starting with _)."""
    if isinstance(value, dict):
        return {k: public(v) for k, v in value.items() if not k.startswith("_")}
    if isinstance(value, list):
        return [public(v) for v in value]
    return value


def main(argv):
    fail_exit = argv[:1] == ["--fail-exit"]
    argv = argv[1:] if fail_exit else argv
    command = argv[0] if argv else ""
    state = empty_state()
    if os.path.exists(STATE_FILE):
        with open(STATE_FILE) as f:
            state = json.load(f)
    try:
        handler = globals().get("cmd_" + command)
        if handler is None:
            raise Failed(f"Unknown command {command}")
        if command not in NO_SERVICE_NEEDED and not state["service"]:
            raise Failed("The SPDK service is not running")
        result = handler(state, parse_options(argv[1:]))
        with open(STATE_FILE + ".tmp", "w") as f:
            json.dump(state, f)
        os.replace(STATE_FILE + ".tmp", STATE_FILE)
        status, text = "Completed", result if isinstance(result, Text) else json.dumps(public(result), indent=2)
    except (Failed, ValueError, OSError) as error:
        status, text = "Failed", str(error)
    if status == "Failed" and fail_exit:
        print(text, file=sys.stderr)
        return 1
    print(json.dumps({"type": command, "status": status, "result": text}))
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
