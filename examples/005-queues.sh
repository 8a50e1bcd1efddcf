#!/bin/sh
# Example data for 005 (see the README): two queues in the spooler stand-in ($WINSPOOL_DIR, stubs/winspool)
# and the HKLM value 005 reads, in Mono's registry ($MONO_REGISTRY_PATH).
#   MCP31   bidirectional (attribute 0x800), with stored port monitor settings
#   TSP100  not bidirectional: 005 answers with its message
set -e
dir="${WINSPOOL_DIR:-/tmp/winspool}"
reg="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/mivadex/windowsprintingcontroller/mpop"
mkdir -p "$dir/MCP31" "$dir/TSP100" "$reg"
printf 'driver=Star MCP31\nport=USB001\nattributes=0x800\n' > "$dir/MCP31/printer"
printf '\\\tJobProgressTimeout\tREG_DWORD\t45\n\\\tDoCheckedBlockPrinting\tREG_DWORD\t1\n\\\tAutoRestartFailedJobs\tREG_DWORD\t0\n\\\tBackgroundStatusIsEnabled\tREG_DWORD\t1\n\\\tBackgroundStatusInterval\tREG_DWORD\t7\n' > "$dir/MCP31/data"
printf 'driver=Star TSP100\nport=USB002\nattributes=0\n' > "$dir/TSP100/printer"
printf '<values>\n<value name="PaperNearEndStatus"\ntype="int">1</value>\n</values>\n' > "$reg/values.xml"
