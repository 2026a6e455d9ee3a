#!/bin/sh
# Stand-in for the printer driver's media conversion tool that MediaSyncService starts
# (installed as <driver directory>/3/EMXConv.exe, the name the driver's VIF file gives).
# Appends its arguments, each in brackets, as one line to convert.log in the driver
# directory (MA_DRIVER_STUB_DIR, else the folder above the tool) and exits with
# MA_DRIVER_STUB_TOOL_EXIT (default 0).
dir=${MA_DRIVER_STUB_DIR:-$(dirname "$0")/..}
line=
for a in "$@"; do line="$line[$a] "; done
printf '%s\n' "${line% }" >> "$dir/convert.log"
exit "${MA_DRIVER_STUB_TOOL_EXIT:-0}"
