#!/bin/sh
# Builds 010 and the agent stand-in, installs the agents under a scratch install path, and runs
# Example.cs there with a private Mono registry and backup catalog.
set -e
cd "$(dirname "$0")/../.."
dotnet build -v q -nologo 010_ddbmaSQLCLRLib/ddbmaSQLCLRLib.csproj >/dev/null
dotnet build -v q -nologo stubs/agents/Agents.csproj >/dev/null
dir=$(mktemp -d)
sh stubs/agents/bin/Debug/net48/install.sh "$dir/bin"
cp 010_ddbmaSQLCLRLib/bin/Debug/net48/ddbmaSQLCLRLib.dll "$dir/"
mcs -nologo -r:"$dir/ddbmaSQLCLRLib.dll" -out:"$dir/Example.exe" examples/010_ddbmaSQLCLRLib/Example.cs
BACKUP_CATALOG="$dir/catalog.tsv" MONO_IOMAP=all MONO_REGISTRY_PATH="$dir/registry" mono "$dir/Example.exe" "$dir"
