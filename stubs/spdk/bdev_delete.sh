#!/usr/bin/env bash
# STAND-IN for the bdev delete script (SPDK can't run here): deletes the bdev $1 from
# python/spdk_management.py's state.
exec "$(dirname "$0")/python/spdk_management.py" --fail-exit DeleteBDev --name "$1"
