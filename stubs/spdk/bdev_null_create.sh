#!/usr/bin/env bash
# STAND-IN for the null bdev script (SPDK can't run here): creates the null bdev $1 of $2 MB in
# python/spdk_management.py's state.
exec "$(dirname "$0")/python/spdk_management.py" --fail-exit CreateBDevNull --name "$1" --sizeMb "$2"
