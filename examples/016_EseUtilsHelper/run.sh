#!/bin/sh
# Builds 016 and the agent stand-in (which plays eseutil), then runs Example.cs in a scratch folder.
set -e
cd "$(dirname "$0")/../.."
dotnet build -v q -nologo 016_EseUtilsHelper/EseUtilsHelper.csproj >/dev/null
dotnet build -v q -nologo stubs/agents/Agents.csproj >/dev/null
dir=$(mktemp -d)
sh stubs/agents/bin/Debug/net48/install.sh "$dir/Bin"
cp 016_EseUtilsHelper/bin/Debug/net48/EseUtilsHelper.dll "$dir/"
mcs -nologo -r:"$dir/EseUtilsHelper.dll" -out:"$dir/Example.exe" examples/016_EseUtilsHelper/Example.cs
MONO_IOMAP=all MONO_REGISTRY_PATH="$dir/registry" mono "$dir/Example.exe" "$dir"
