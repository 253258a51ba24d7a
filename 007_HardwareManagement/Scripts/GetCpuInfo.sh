#!/bin/bash
# CPU description as JSON, read by HardwareLinuxInfoProvider.
lscpu -J
