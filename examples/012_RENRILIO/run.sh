#!/bin/sh
# Builds 012 (the Exchange 2007 snap-in stand-in lands beside it), then runs Example.ps1 in the
# pinned PowerShell 7.6 over a new Exchange stand-in store in a scratch folder.
set -e
cd "$(dirname "$0")/../.."
dir=$(mktemp -d)
dotnet build -v q -nologo 012_RENRILIO/RENRILIO.csproj >"$dir/build.log" || { grep -E ' error ' "$dir/build.log" >&2; exit 1; }
dotnet tool restore >/dev/null
EXCHANGE_STORE="$dir/store.tsv" dotnet pwsh -NoProfile -File examples/012_RENRILIO/Example.ps1 "$dir"
