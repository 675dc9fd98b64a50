#!/bin/sh
# Writes one wrapper a tool into the folder given (e.g. <install path>/bin), each running the
# agent stand-in Agent.exe (beside this script) as that tool, under the names the callers run.
# An optional second argument goes before each name: callers that build "<install>\bin\x.exe"
# on Linux find "<install>/\bin\x.exe" after `install.sh <install> '\bin\'`.
dir="$1"; prefix="${2:-}"; here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$dir"
for tool in msagentsv msagentrc msagentadmin ddbmsqlsv ddbmsqlrc ddbmexptool ms_agent_admin eseutil; do
  for name in "$tool" "$tool.exe"; do
    printf '#!/bin/sh\nexec mono "%s/Agent.exe" %s "$@"\n' "$here" "$tool" > "$dir/$prefix$name"
    chmod +x "$dir/$prefix$name"
  done
done
