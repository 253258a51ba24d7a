#!/usr/bin/env bash
# STAND-IN for the SPDK service start script (SPDK can't run here): starts the stand-in service of
# python/spdk_management.py with the service path ($1) and the memory in MB ($2) it is given.
exec "$(dirname "$0")/python/spdk_management.py" --fail-exit InitializeService --service-path "$1" --memory-mb "$2"
