#!/bin/bash
# CPU description as JSON (lscpu -J, field names untranslated), read by HardwareLinuxInfoProvider.
# Where lscpu has no "CPU MHz" row, the first "cpu MHz" of /proc/cpuinfo is added as one.
export LC_ALL=C
json=$(lscpu -J)
mhz=$(awk -F': *' '/^cpu MHz/ {print $2; exit}' /proc/cpuinfo 2>/dev/null)
if [[ $json != *'"CPU MHz:"'* && -n $mhz ]]; then
    json=${json/'"lscpu": ['/'"lscpu": [{"field": "CPU MHz:", "data": "'$mhz'"},'}
fi
echo "$json"
